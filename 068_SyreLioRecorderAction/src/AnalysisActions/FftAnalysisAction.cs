/*
 * Computes a magnitude spectrum of one recorded signal over an X range and stores it as the
 * analysis result. Execute turns StartIndex and EndIndex, which it compares against X values, into
 * sample indexes, picks a power-of-two transform length and copies that span of Y values.
 * CalculateVectorFft packs the values into a 1-based interleaved complex buffer and runs the
 * in-place transform in CalcFft. It then turns bins 1 to fftLen/2-1 into scaled magnitudes with
 * matching frequencies, and SetData receives the frequencies first and the magnitudes second.
 */
using System.Collections.Generic;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;
using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Action.Exceptions;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Tools.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    public class FftAnalysisAction : IActionBaseExt<AnalysisModel>
    {
        #region IActionBaseExt<AnalysisModel> Members

        public void Execute(AnalysisModel analysisModel)
        {
            var listFreq = new List<double>();
            List<double> resultList;
            var fftLen = 1;

            analysisModel.ResultSignal = new SignalData();
            // Only the first signal of CollectionOne is analysed; nStepX, the X spacing of its
            // first two samples, serves as the sample period for every bin frequency.
            var inputSignal = analysisModel.CollectionOne[0];
            double nStepX = inputSignal.DataCollection.GetX(1) - inputSignal.DataCollection.GetX(0);
            var indexStart = -1;
            var indexEnd = -1;
            for (var i = 0; i < inputSignal.DataCollection.Count; i++)
            {
                // indexStart is the first sample whose X lies strictly above StartIndex; the -1
                // test keeps later matches from moving it.
                if ((analysisModel.StartIndex < inputSignal.DataCollection.GetX(i)) && indexStart == -1)
                {
                    indexStart = i;
                }
                // No indexStart check here, so indexEnd can be set before the start is found and
                // the loop then stops early; an end below the start is raised to the start below.
                if (analysisModel.EndIndex < inputSignal.DataCollection.GetX(i))
                {
                    // indexEnd is the sample just before one whose X exceeds EndIndex; each such
                    // sample overwrites it until the start is also found and the loop breaks.
                    indexEnd = i - 1;
                }
                if (indexStart >= 0 && indexEnd >= 0)
                {
                    break;
                }
            }
            // With no sample beyond StartIndex the span starts at 0, and with none beyond EndIndex
            // it runs to the last sample.
            if (indexStart < 0)
            {
                indexStart = 0;
            }
            if (indexEnd < 0)
            {
                indexEnd = inputSignal.DataCollection.Count - 1;
            }
            indexEnd = Math.Max(indexEnd, indexStart);

            // fftLen becomes the smallest power of two above half the range length, e.g. a span of
            // 100 samples gives fftLen 64, and an empty span gives 0; it never exceeds the copied
            // count, so CalculateVectorFft never reads past tmpList.
            for (fftLen = 1; fftLen <= Math.Abs(indexEnd - indexStart) / 2; fftLen *= 2) ;
            fftLen = Math.Min(fftLen, indexEnd - indexStart);
            var tmpList = new List<double>();
            // The copy holds indexEnd - indexStart values from indexStart, so the sample at
            // indexEnd is left out, and only the first fftLen of them reach the transform, e.g. 64
            // of 100.
            var samples = new double[indexEnd - indexStart];
            inputSignal.DataCollection.GetYList().CopyTo(indexStart, samples, 0, indexEnd - indexStart);
            tmpList.AddRange(samples);
            // The argument names are crossed: listFreq goes to the ref parameter and comes back
            // holding magnitudes, while resultList receives the out list of frequencies.
            CalculateVectorFft(tmpList, ref listFreq, out resultList, fftLen, nStepX, analysisModel.Factor);
            analysisModel.ResultSignal.DataCollection.SetData(resultList, listFreq);
        }


        public void Execute()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Produces fftLen/2-1 points, dropping bin 0 and the bin at fftLen/2; spans under four
        /// samples give fftLen 0, 1 or 2 and leave both lists empty, while a span of 4 gives one
        /// bin.
        /// </summary>
        private void CalculateVectorFft(IList<double> list1, ref List<double> rezult, out List<double> listFrequencee,
            int fftLen, double nStepX, double factor)
        {
            listFrequencee = new List<double>();

            for (var i = 1; i <= fftLen / 2 - 1; i++)
            {
                // Bin i lies at i/(nStepX*fftLen); with nStepX 0.001 and fftLen 64, bin 1 is at
                // 15.625.
                listFrequencee.Add(i/nStepX/fftLen);
            }
            rezult = new List<double>();
            // Slot 0 is padding so CalcFft can address the buffer from 1; sample k then sits at
            // 2k+1 with a zero imaginary part after it, giving 2*fftLen+1 entries.
            rezult.Add(0);
            for (var i = 1; i <= fftLen; i++)
            {
                rezult.Add(list1[i - 1]);
                rezult.Add(0);
            }
            CalcFft(rezult, fftLen * 2);
            var tList = new List<double>();
            // Index 3 is the real part of bin 1, past the padding slot and bin 0 at slots 1 and 2.
            var index = 3;
            for (var j = 0; j < fftLen / 2 - 1; j++)
            {
                double real = rezult[index];
                double imag = rezult[index + 1];
                index += 2;
                // A sinusoid of amplitude A centred on a bin has raw magnitude A*fftLen/2, so
                // scaling by 2/fftLen brings it back to A before factor is applied.
                double val = Math.Sqrt(real * real + imag * imag) * 2 * factor / fftLen;
                tList.Add(val);
            }
            rezult = tList;
        }

        /// <summary>
        /// Transforms nLen/2 complex values, stored as real and imaginary pairs in slots 1..nLen,
        /// in place; nLen/2 must be a power of two, which Execute's doubling loop supplies.
        /// </summary>
        private static void CalcFft(IList<double> pData, int nLen)
        {
            double tempReal;
            int offset;

            // Averages all nLen slots, imaginary zeros included, and subtracts that average from
            // every slot.
            double mean = 0;
            for (var i = 1; i <= nLen; i++)
            {
                mean += pData[i];
            }
            mean /= nLen;
            for (var i = 1; i <= nLen; i++)
                
            {
                pData[i] = pData[i] - mean;
            }
            // Puts the complex pairs in bit-reversed order: partnerIndex tracks the reversed
            // position of i, and swapping only when it is larger exchanges each pair once, e.g.
            // with nLen 8 only the pairs at slots 3 and 5 trade places.
            var partnerIndex = 1;
            for (var i = 1; i < nLen; i += 2)
            {
                if (partnerIndex > i)
                {
                    tempReal = pData[partnerIndex];
                    pData[partnerIndex] = pData[i];
                    pData[i] = tempReal;
                    tempReal = pData[partnerIndex + 1];
                    pData[partnerIndex + 1] = pData[i + 1];
                    pData[i + 1] = tempReal;
                }
                // Carries the reversed increment: set top bits are cleared from partnerIndex, then
                // the first clear bit is added after the loop.
                for (offset = nLen >> 1; ((offset >= 2) && (partnerIndex > offset)); partnerIndex = partnerIndex - offset, offset = offset >> 1)
                {
                }
                partnerIndex = partnerIndex + offset;
            }
            int step;
            // Each pass merges transforms of blockSize/2 complex values into ones twice as large,
            // pairing slot i with the slot blockSize further on through the twiddle w.
            for (var blockSize = 2; nLen > blockSize; blockSize = step)
            {
                step = blockSize << 1;
                var theta = 6.2831853071795862 / blockSize;
                var wTemp = Math.Sin(0.5 * theta);
                // wpReal equals cos(theta) - 1, written through the half-angle sine for precision;
                // w advances by w*wp + w per offset instead of calling sin and cos each time.
                var wpReal = -2 * wTemp * wTemp;
                var wpImag = Math.Sin(theta);
                var wReal = 1.0;
                double wImag = 0;
                for (offset = 1; offset < blockSize; offset += 2)
                {
                    for (var i = offset; i < nLen; i += step)
                    {
                        partnerIndex = i + blockSize;
                        tempReal = wReal * pData[partnerIndex] - wImag * pData[partnerIndex + 1];
                        var tempImag = wReal * pData[partnerIndex + 1] + wImag * pData[partnerIndex];
                        pData[partnerIndex] = pData[i] - tempReal;
                        pData[partnerIndex + 1] = pData[i + 1] - tempImag;
                        pData[i] = pData[i] + tempReal;
                        pData[i + 1] = pData[i + 1] + tempImag;
                    }
                    wTemp = wReal;
                    wReal = wReal*wpReal - wImag*wpImag + wReal;
                    wImag = wImag*wpReal + wTemp*wpImag + wImag;
                }
            }
        }

        #endregion
    }
}
