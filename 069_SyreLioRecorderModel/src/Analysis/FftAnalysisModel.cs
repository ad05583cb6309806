/*
 * Computes an amplitude spectrum of real samples with an in-place radix-2 FFT. CalculateVectorFft
 * packs fftLen samples into a 1-based interleaved complex buffer with zero imaginary parts and
 * passes it to CalcFft. It then turns bins 1 to fftLen/2-1 into scaled amplitudes, alongside a
 * matching frequency list. CalcFft subtracts a mean, reorders pairs by bit reversal and runs the
 * butterfly passes.
 */
using System;
using System.Collections.Generic;
using SyreLio.Recorder.Model.Analysis;

namespace SyreLio.Recorder.Model.Analysis
{
    public class FftAnalysisModel : AnalysisModel
    {
        /// <summary>
        /// Sample spacing: bin n lies at n/(nStepX*fftLen), so a step of 0.001 with 1024 samples
        /// gives about 0.977 per bin.
        /// </summary>
        private readonly double nStepX;
        private readonly int fftLen;

        public FftAnalysisModel(double stepX, int fftLen1) : base(AnalysisType.FFT)

        {
            nStepX = stepX;
            fftLen = fftLen1;
        }

        public void BuildNewVectorFft(ref List<double> rezult, out List<double> listFrequencee, string signalName)
        {
            listFrequencee = new List<double>();
        }

        private void CalculateVectorFft(IList<double> list1, ref List<double> rezult, out List<double> listFrequencee)
        {
            listFrequencee = new List<double>();
            for (var n = 1; n <= fftLen/2 - 1; n++)
            {
                listFrequencee.Add(n/nStepX/fftLen);
            }


            // The leading 0 makes the buffer 1-based for CalcFft. The loop needs at least fftLen
            // items in list1 and yields 2*fftLen+1 entries.
            rezult = new List<double> {0};
            for (var n = 1; n <= fftLen; n++)
            {
                rezult.Add(list1[n - 1]);
                rezult.Add(0);
            }
            CalcFft(rezult, fftLen*2);
            // Index 3 is the real part of bin 1, because indices 1 and 2 hold bin 0, which is
            // skipped.
            int j = 3;


            var rezu = new List<double>();
            for (var n = 0; n < fftLen/2 - 1; n++)
            {
                // A sine of amplitude A falling on a bin gives magnitude A*fftLen/2, so the
                // scaling below returns A times Factor.
                var x = rezult[j];
                var y = rezult[j + 1];
                j = j + 2;
                //амплитуда
                var rez = Math.Sqrt(x*x + y*y)*2*Factor/fftLen;

                rezu.Add(rez);
            }
            rezult = rezu;
        }

        /// <summary>Running a Fast Fourier Transform algorithm for a complex time series vector</summary>
        /// <param name="pData">Interleaved complex sample data starting at index 1
        ///   (1 - real part of 1st sample, 2 - imaginary part of 1st sample, etc.).</param>
        /// <param name="nLen">Number of data values; must be a power of 2; can be 512, 1024, 2048 etc.</param>
        private static void CalcFft(IList<double> pData, int nLen)
        {
            
            double wr, wi, wpr, wpi, wt;
            var sum = 0.0;
            
            // Averages all nLen entries, imaginary ones included, and subtracts that value from
            // each.
            for (var i = 1; i <= nLen; ++i)
                sum += pData[i];
            sum /= nLen;

            
            for (var i = 1; i <= nLen; ++i)
                pData[i] = pData[i] - sum;


            // Puts complex pairs in bit-reversed order: with nLen 8, j is 5 when i is 3, so pairs
            // 3-4 and 5-6 swap.
            var j = 1;
            int m;
            for (var i = 1; i < nLen; i += 2)
            {
                if (j > i)
                {
                    wt = pData[j];
                    pData[j] = pData[i];
                    pData[i] = wt;
                    wt = pData[j + 1];
                    pData[j + 1] = pData[i + 1];
                    pData[i + 1] = wt;
                }

                for (m = nLen >> 1; (m >= 2) && (j > m); j -= m, m >>= 1)
                    ;
                j += m;
            }

            int istep;
            for (var mmax = 2; nLen > mmax; mmax = istep)
            {
                istep = mmax << 1;
                var theta = 2*Math.PI/mmax;
                var wpr1 = Math.Sin(0.5*theta);
                // wpr is cos(theta)-1 and wpi is sin(theta), so the recurrence below advances the
                // twiddle wr+i*wi by theta without a Sin or Cos call per step.
                wpr = -2.0*wpr1*wpr1;
                wpi = Math.Sin(theta);
                wr = 1.0;
                wi = 0.0;
                for (m = 1; m < mmax; m += 2)
                {
                    for (var i = m; i < nLen; i += istep)
                    {
                        j = i + mmax;
                        var tempr = wr*pData[j] - wi*pData[j + 1];
                        var tempi = wr*pData[j + 1] + wi*pData[j];
                        pData[j] = pData[i] - tempr;
                        pData[j + 1] = pData[i + 1] - tempi;
                        pData[i] += tempr;
                        pData[i + 1] += tempi;
                    }
                    wpr1 = wr;
                    wr = wr*wpr - wi*wpi + wr;
                    wi = wi*wpr + wpr1*wpi + wi;
                }
            }
        }
    }
}
