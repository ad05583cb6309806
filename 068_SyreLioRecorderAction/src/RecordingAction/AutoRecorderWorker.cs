/*
 * Drains raw integer sample chunks that another thread pushes into RecordedDataQueue, turns them
 * into per-signal time series, and appends them to the tool model's display data at a paced rate
 * on a BackgroundWorker. The object must be built on the thread whose SynchronizationContext
 * should receive the appends; InitWorker then resets state and creates a fresh worker before
 * StartWorker runs CopyData. Each loop pass sizes a batch in GetRequiredSamplingsCount, assembles
 * it in GetBuffer, splits it at save-block boundaries in CopyDataToModel and runs the copy actions
 * in CopyDataToGUI. CancelWorker asks the loop to finish, and CopyDataEnd then raises
 * CopyAutoDataFinishEvent and disposes the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;

using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Target.Model;

namespace SyreLio.Recorder.Action.RecordingAction
{
    public class AutoRecorderWorker
    {
        /// <summary>
        /// Running total of sampling points appended since InitWorker, compared against the
        /// single-auto record limit.
        /// </summary>
        public int TotalSamplingsCount;
        /// <summary>
        /// X value of the last appended point, truncated to an int.
        /// </summary>
        public int CurrentTime;
        private EventHandler ed;
        public event EventHandler CopyAutoDataFinishEvent
        {
            // Lock-free subscribe: if another thread changed ed between the read and
            // CompareExchange, the exchange returns the newer delegate and the combine is retried
            // on it, so no concurrent subscription is lost.
            add
            {
                var current = ed;
                EventHandler assumed;
                do
                {
                    assumed = current;
                    EventHandler updated = (EventHandler)System.Delegate.Combine(assumed, value);
                    current = System.Threading.Interlocked.CompareExchange(ref ed, updated, assumed);
                } while (current != assumed);
            }
            // Same compare-and-retry loop as add, removing instead of combining.
            remove
            {
                var current = ed;
                EventHandler assumed;
                do
                {
                    assumed = current;
                    EventHandler updated = (EventHandler)System.Delegate.Remove(assumed, value);
                    current = System.Threading.Interlocked.CompareExchange(ref ed, updated, assumed);
                } while (current != assumed);
            }
        }

        public IActionBaseExt<RecorderToolModel> DataCopyAction =
            ActionsRepository.Instance.GetIAction(typeof(NewScopeAction)) as IActionBaseExt<RecorderToolModel>;

        private IActionBaseExt<RecorderToolModel> AutoCopyAction =
            ActionsRepository.Instance.GetIAction(typeof(AutoScopeAction)) as IActionBaseExt<RecorderToolModel>;

        private RecorderToolModel _toolModel;
        private TargetModel _target;
        private BackgroundWorker _copyWorker;
        
        /// <summary>
        /// Filled from outside the class; dequeues here happen inside lock on the queue object
        /// itself.
        /// </summary>
        public Queue<int[]> RecordedDataQueue = new Queue<int[]>();
        /// <summary>
        /// Partly consumed chunk at the head of the stream; GetBuffer reads from its front before
        /// pulling further chunks from the queue.
        /// </summary>
        private List<int> _lastData;
        /// <summary>
        /// Number of ints per sampling point in the raw stream, so a batch of n points needs n *
        /// _sampleSize ints.
        /// </summary>
        private int _sampleSize;
        /// <summary>
        /// Number of signal series filled per batch, one FormDataArrayN call and one SignalDataList
        /// entry each.
        /// </summary>
        private int _currentCapacity;
        /// <summary>
        /// Milliseconds by which the last loop pass overran the polling interval;
        /// GetRequiredSamplingsCount adds samples to cover it.
        /// </summary>
        private int delay = 0;

        /// <summary>
        /// CopyData waits on it both for first data and as its pacing sleep, so a Set from the
        /// producer wakes either wait early.
        /// </summary>
        public AutoResetEvent AutoReset = new AutoResetEvent(false);
        /// <summary>
        /// Selects DataCopyAction for the first GUI copy of a run and AutoCopyAction afterwards.
        /// </summary>
        private bool isFirstTime = true;
        /// <summary>
        /// Set when the single-auto limit is reached; from then on cancellation stops the loop
        /// without draining the queue.
        /// </summary>
        private bool _isAutoSingleStoping;

        // Logging
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(AutoRecorderWorker));

        IGMASCommunication iGMASCommunication;

        SynchronizationContext _synchContext;

        public AutoRecorderWorker()
        {
            // Captured here because CopyDataToModel marshals appends with Send to this context
            // from the worker thread.
            _synchContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Worker Initializing
        /// </summary>
        public void InitWorker(RecorderToolModel toolModel, TargetModel target,
            int sampleSize, int currentCapacity)
        {
            if (RecordedDataQueue != null)
            {
                RecordedDataQueue.Clear();
            }

            // Reset before the new run so a Set left from the previous run does not skip the first
            // wait in CopyData.
            AutoReset.Reset();
            _lastData = null;

            _toolModel = toolModel;
            _target = target;
            _sampleSize = sampleSize;
            _currentCapacity = currentCapacity;

            // Unhooks and disposes the previous worker so its handlers cannot fire alongside the
            // new one.
            DeleteCopyWorker();

            _copyWorker = new BackgroundWorker();
            _copyWorker.DoWork += new DoWorkEventHandler(CopyData);
            _copyWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CopyDataEnd);
            _copyWorker.WorkerSupportsCancellation = true;

            TotalSamplingsCount = 0;
            CurrentTime = 0;

            // Cast with as; CopyDataToModel uses it to split the raw buffer into per-signal
            // arrays.
            iGMASCommunication = _target.Communication as IGMASCommunication;
        }

        public void StartWorker()
        {
            // Makes the first CopyDataToGUI of this run use DataCopyAction.
            isFirstTime = true;
            _copyWorker.RunWorkerAsync(this);
        }

        public void CancelWorker()
        {
            if (_copyWorker != null)
            {
                // Only requests a stop; CopyData keeps draining queued data until its exit checks
                // pass.
                _copyWorker.CancelAsync();
            }
        }

        /// <summary>
        /// 데이터 복사 스레드
        /// </summary>
        private void CopyData(object sender, DoWorkEventArgs e)
        {
            // Points a single-auto recording may hold: buffer size divided by the time per point,
            // e.g. 10 / (0.001 * 1) = 10000.
            uint totalRecordCount = (uint)(_toolModel.RecordingSetups[_target].RecordingBufferSize / (_toolModel.RecordingSetups[_target].SamplingTime * _toolModel.RecordingSetups[_target].TimeResolution));

            // After cancellation the loop keeps running while queued chunks remain, unless a
            // single-auto stop is in progress.
            while (!_copyWorker.CancellationPending ||
                (RecordedDataQueue.Count > 0 && !_isAutoSingleStoping))
            {
                if ((RecordedDataQueue == null || RecordedDataQueue.Count == 0) && 
                    (_lastData == null || _lastData.Count == 0))
                {
                    // Blocks only when nothing is buffered at all, so an idle run costs no CPU
                    // until the producer signals.
                    AutoReset.WaitOne();    // 첫 번째 캡처되는 데이터가 있을 때 까지 대기
                }

                // Loads the first chunk as the head buffer; GetBuffer later advances it.
                if ( _lastData == null && RecordedDataQueue.Count > 0)
                {
                    lock (RecordedDataQueue)
                    {
                        _lastData = new List<int>(RecordedDataQueue.Dequeue());
                    }
                }

                DateTime dt = DateTime.Now; //현재 처리시간

                // Re-checked after the wait, since cancellation may have been requested while
                // blocked.
                if (_copyWorker.CancellationPending
                    && (_isAutoSingleStoping || (RecordedDataQueue.Count == 0 && (_lastData == null || _lastData.Count == 0))))
                {
                    break;
                }

                // A false result skips pacing and the single-auto check and goes straight to the
                // next pass.
                if (CopyDataToModel() == false)
                {
                    continue;
                }

                if (CopyDataToGUI() == false)
                {
                    continue;
                }

                int interval;
                // 루프 타임에 경과된 시간을 뺀다음 처리를 수행.. 왜냐?? 그만큼 루프의 실행시간이 점점 늘어나기 때문에.
                interval = ChartsUtils.CalcPollingInterval(_toolModel) - (int)DateTime.Now.Subtract(dt).TotalMilliseconds;
                
                // Cleared each pass so an overrun is compensated only once.
                delay = 0;

                // Overran the interval, e.g. interval -40 gives delay 40, so the next batch pulls
                // 40 ms more samples instead of sleeping.
                if (interval < 0)
                {
                    delay = Math.Abs(interval);
                }
                else
                {
                    // Sleeps for the rest of the polling period, but a producer Set ends the wait
                    // early.
                    AutoReset.WaitOne(interval);
                }

                // Once the appended total equals the buffer capacity, the single recording is
                // stopped and the loop will exit at its next check.
                if (_toolModel.RecordingSetups[_target].IsSingleAutoRecording
                    && TotalSamplingsCount == totalRecordCount)
                {
                    _isAutoSingleStoping = true;
                    _toolModel.AutoStopSingle();
                }
            }

            // Leftover chunks are dropped so the next run does not start with stale data.
            if (RecordedDataQueue.Count > 0)
            {
                RecordedDataQueue.Clear();
            }

            _isAutoSingleStoping = false;
            AutoReset.Reset();
        }

        /// <summary>
        /// 데이터 복사 스레드 종료 시 Notify
        /// </summary>
        private void CopyDataEnd(object sender, RunWorkerCompletedEventArgs e)
        {
            // BackgroundWorker raises this on the context that called RunWorkerAsync, after
            // CopyData returns.
            _toolModel.IsAutoOnStoping = false;

            if(ed != null)
            {
                // Raised with null sender and null args, so subscribers cannot rely on either.
                ed(null, null);
            }

            DeleteCopyWorker();

            isFirstTime = true;
        }

        /// <summary>
        /// 측정 Profile 데이터 Model에 복사(Capture)
        /// </summary>
        private bool CopyDataToModel()
        {
            if (_copyWorker.CancellationPending && _isAutoSingleStoping)
            {
                return false;
            }
            
            // Get sampling count
            int requiredSamplingsCount = GetRequiredSamplingsCount();

            // Get captured sampling count
            int capturedSamplingsCount;

            lock (RecordedDataQueue)
            {
                // Whole sampling points available: head chunk plus all queued chunks, divided by
                // ints per point, e.g. (120 + 200 + 200) / 4 = 130.
                capturedSamplingsCount = (_lastData.Count + RecordedDataQueue.Select(a => a.Count()).Sum()) / _sampleSize;
            }

            // required count is more than captured count
            if (requiredSamplingsCount > capturedSamplingsCount)
            {
                requiredSamplingsCount = capturedSamplingsCount;
            }

            // Copy captured data into local buffer
            int[] bufferInt = GetBuffer(requiredSamplingsCount * _sampleSize);
            // Null only when no head chunk is loaded.
            if (bufferInt == null)
            {
                return false;
            }

            // Time 벡터
            List<double> timeList = new List<double>();
            // 측정시간
            double recordTime =
                    _toolModel.CurrentRecordingSetup.TimeResolution 
                    * _toolModel.CurrentRecordingSetup.SamplingTime;

            // New points continue one step after the last X already displayed, or start at 0 for
            // an empty collection.
            double xMatrixFirstPnt = 0f;
            // 벡터형성
            if (_toolModel.DispData.RecordingData.SignalDataList.First().DataCollection.Count > 0)
            {
                xMatrixFirstPnt = _toolModel.DispData.RecordingData.SignalDataList.First().DataCollection.GetX(_toolModel.DispData.RecordingData.SignalDataList.First().DataCollection.Count - 1) + recordTime;
            }
            for (int j = 0; j < requiredSamplingsCount; j++)
            {
                timeList.Add(xMatrixFirstPnt);
                xMatrixFirstPnt += recordTime;
            }

            // Unit별 Sampling Count 만큼 Vector를 할당하여
            List<List<double>> tempData = new List<List<double>>();

            // Each signal gets its own array of requiredSamplingsCount values taken from the same
            // interleaved buffer.
            for (int i = 0; i < _currentCapacity; i++)
            {
                double[] _tempData = new double[requiredSamplingsCount];
                iGMASCommunication.FormDataArrayN(i, bufferInt, ref _tempData);
                tempData.Add(_tempData.ToList());
            }

            int totalCount = _toolModel.DispData.RecordingData.SignalDataList.First().DataCollection.AppendCount;

            int maxForSignalBefore = ChartsUtils.CalcMaxForSignal(_toolModel);

            // How many whole save blocks of maxForSignalBefore points the collection will hold
            // after this batch.
            int savedFileLimit = (totalCount + timeList.Count) / maxForSignalBefore;

            UInt32 totalRecordCount = (UInt32)(_toolModel.RecordingSetups[_target].RecordingBufferSize / (_toolModel.RecordingSetups[_target].SamplingTime * _toolModel.RecordingSetups[_target].TimeResolution));

            // True when this batch completes the single-auto recording; block splitting is then
            // skipped and the whole batch appended at once.
            bool needSave = 
                TotalSamplingsCount + requiredSamplingsCount == totalRecordCount
                && _toolModel.RecordingSetups[_target].IsSingleAutoRecording;

            // Neither savedFileLimit nor needSave changes inside the loop, so it ends only when
            // AutoSavedFileCount reaches savedFileLimit.
            while (savedFileLimit > _toolModel.AutoSavedFileCount
                && needSave == false)
            {
                // Points needed to fill the current block exactly, e.g. block 1000 with 2900
                // appended takes 100; a count already on a boundary takes the whole remaining
                // batch.
                int recordCountBeforeSave = (totalCount % maxForSignalBefore == 0 ? timeList.Count : maxForSignalBefore - totalCount % maxForSignalBefore);
                List<double> timeListBeforeSave = timeList.Take(recordCountBeforeSave).ToList();
                List<List<double>> tempDataBeforeSave = new List<List<double>>();

                timeList.RemoveRange(0, recordCountBeforeSave);
                totalCount += timeListBeforeSave.Count;
                
                for (int i = 0; i < _currentCapacity; i++)
                {
                    tempDataBeforeSave.Add(tempData[i].Take(timeListBeforeSave.Count).ToList());
                    tempData[i].RemoveRange(0, timeListBeforeSave.Count);
                }

                // Send is synchronous, so the chunk is in the collection before
                // CopyDataToGUI(true) prepares the save.
                _synchContext.Send(a =>
                {
                    AppendData(timeListBeforeSave, tempDataBeforeSave);
                }, null);

                if (CopyDataToGUI(true) == false)
                {
                    return false;
                }
            }

            if (timeList.Count > 0)
            {
                _synchContext.Send(a =>
                {
                    AppendData(timeList, tempData);
                }, null);
                // Takes the last X before truncation; when the chunk loop consumed everything,
                // CurrentTime is left unchanged.
                CurrentTime = (int)timeList.Last();
            }

            TotalSamplingsCount += requiredSamplingsCount;
            return true;
        }

        private object AppendData(List<double> timeList, List<List<double>> tempData)
        {
            for (int i = 0; i < _currentCapacity; i++)
            {
                // Index i must match the order in which tempData was built from FormDataArrayN.
                _toolModel.DispData.RecordingData.SignalDataList[i].DataCollection.AppendData(timeList, tempData[i]);
            }

            return null;
        }

        /// <summary>
        /// 화면에 측정데이터를 복사 및 메모리에 저장(복사) - AutoCopy
        /// </summary>
        private bool CopyDataToGUI(bool needSave = false)
        {
            if (_copyWorker.CancellationPending && _isAutoSingleStoping)
            {
                return false;
            }

            // Flag set on every call, including the first.
            _toolModel.NeedSaveAuto = true;

            if (isFirstTime)
            {
                if (DataCopyAction != null)
                {
                    DataCopyAction.Execute(_toolModel);
                }
                isFirstTime = false;
            }
            else
            {
                if (AutoCopyAction != null)
                {
                    AutoCopyAction.Execute(_toolModel);
                }
                // needSave is true only from the block-splitting loop in CopyDataToModel, marking
                // a completed block.
                ChartsUtils.PrepareSave(_toolModel, needSave);
            }

            return true;
        }

        private int GetRequiredSamplingsCount()
        {
            // Base batch is 0.1 s worth of points, e.g. 0.1 / (1 * 0.001) = 100, with at least 1
            // when the step exceeds 0.1.
            int samplingCount = (int)(0.1 / (_toolModel.RecordingSetups[_target].TimeResolution * _toolModel.RecordingSetups[_target].SamplingTime));
            if (samplingCount == 0)
            {
                samplingCount = 1;
            }

            // Calculate Delay
            double delayTime;
            if (delay > 0)
            {
                delayTime = (double)delay;
                log.Trace(
                    string.Format("Time span from last copy: {0} msecs", delayTime)
                );
                // Adds the overrun's worth of points, e.g. delay 50 ms with step 0.001 adds 50,
                // making 150.
                samplingCount += (int)(delayTime * 0.001 /
                    (_toolModel.RecordingSetups[_target].TimeResolution
                    * _toolModel.RecordingSetups[_target].SamplingTime));
            }

            UInt32 totalRecordCount = (UInt32)(_toolModel.RecordingSetups[_target].RecordingBufferSize / (_toolModel.RecordingSetups[_target].SamplingTime * _toolModel.RecordingSetups[_target].TimeResolution));
            // Caps the batch so a single-auto run never exceeds its total, e.g. 9950 appended of
            // 10000 limits 150 to 50.
            if (_toolModel.RecordingSetups[_target].IsSingleAutoRecording
                && samplingCount + TotalSamplingsCount > totalRecordCount)
            {
                samplingCount = (int)totalRecordCount - TotalSamplingsCount;
            }

            log.Trace(String.Format("Required sampling count: {0}", samplingCount));

            return samplingCount;
        }

        private int[] GetBuffer(int bufferSize)
        {
            if (_lastData == null)
            {
                return null;
            }

            // Ints not supplied by the head chunk or queue stay zero.
            int[] buffer = new int[bufferSize];

            int copySize = buffer.Length < _lastData.Count ? buffer.Length : _lastData.Count;
            _lastData.CopyTo(0, buffer, 0, copySize);

            int filled = copySize;

            // Head chunk too short: copy all of it, then fill from queued chunks, e.g. size 300
            // with 120 in head takes 180 of a 200-int chunk and keeps its last 20 as the new head.
            if (buffer.Length > _lastData.Count)
            {
                int needed = buffer.Length - _lastData.Count;
                while (needed > 0)
                {
                    if (RecordedDataQueue.Count > 0)
                    {
                        lock (RecordedDataQueue)
                        {
                            _lastData = new List<int>(RecordedDataQueue.Dequeue());
                        }
                        copySize = needed < _lastData.Count ? needed : _lastData.Count;
                        _lastData.CopyTo(0, buffer, buffer.Length - needed, copySize);
                        filled += copySize;
                        needed = buffer.Length - filled;
                        _lastData.RemoveRange(0, copySize);
                    }
                    else
                    {
                        // Queue ran dry; the head is emptied and the rest of the buffer left zero.
                        _lastData.Clear();
                        break;
                    }
                }
            }
            else
            {
                // Head chunk covered the whole buffer; drop what was copied and keep the remainder
                // for the next pass.
                _lastData.RemoveRange(0, buffer.Length);
            }

            lock (RecordedDataQueue)
            {
                // Preloads the next chunk so the next pass sees a non-empty head and does not
                // block in CopyData.
                if (_lastData.Count == 0 && RecordedDataQueue.Count > 0)
                {
                    _lastData = new List<int>(RecordedDataQueue.Dequeue());
                }
            }

            return buffer;
        }

        /// <summary>
        /// Worker Cancel 및 관련 이벤트 핸들러 삭제
        /// </summary>
        private void DeleteCopyWorker()
        {
            if (_copyWorker == null)
            {
                return;
            }

            // Removal works with new delegates because delegate equality compares target and
            // method.
            _copyWorker.DoWork -= new DoWorkEventHandler(CopyData);
            _copyWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(CopyDataEnd);

            _copyWorker.Dispose();
        }
    }

}
