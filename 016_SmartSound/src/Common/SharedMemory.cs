/*
 * Receives live microphone levels for a sound-bar display and converts them to bar heights. At
 * construction it opens a read-only view of a named shared-memory block and two named semaphores
 * created by another process. VisualizationInit starts a reader thread that waits for the read
 * semaphore. It averages each sample's raw and filtered levels into private accumulators and then
 * releases the write semaphore. A timer every period milliseconds takes those accumulators, resets
 * them and publishes values clamped to 1–100 in the static RawSoundBarData and
 * FilteredSoundBarData. A ReaderWriterLockSlim guards the accumulators shared by the thread and
 * the timer.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;
using BelvaRel.Util;

namespace SmartSound.Common
{
    internal class SharedMemory
    {
        private const string SHARED_MEMORY_NAME = "Global\\VQEBridaFenSHM";
        private const string SOUND_DATA_READ_EVENT = "Global\\VQE_BridaFen_Read";
        private const string SOUND_DATA_WRITE_EVENT = "Global\\VQE_BridaFen_Write";
        private const string SOUND_DATA_EXIT_EVENT = "Global\\VQE_SmartSound_Exit";
        private Timer timer;
        private Thread thread;
        private bool isDispose = false;

        private MemoryMappedFile mmf;
        private MemoryMappedViewAccessor accessor;
        private readonly Semaphore ReadData;
        private Semaphore WriteData;
        private Semaphore ExitData;
        private ReaderWriterLockSlim readerWriterLockSlim;

        /// <summary>
        /// Timer interval in milliseconds; it is read once, when VisualizationInit creates the
        /// timer.
        /// </summary>
        public static int period = 50;
        private readonly object InitLock = new object();
        /// <summary>
        /// Bar heights are clamped to the range lineMinHeight..lineMaxHeight, that is 1–100.
        /// </summary>
        private const int lineMinHeight = 1;
        private const int lineMaxHeight = 100;

        public enum RawFlags { NORMAL_CAPTURE_RAW_DATA = lineMinHeight };

        private static SharedMemory instance = null;
        private bool updateOnce = false;
        /// <summary>
        /// Boxed bool that is true until the first read signal after the reader starts; it makes
        /// the algorithm-support flag and callback fire once per run.
        /// </summary>
        public object sign = true;

        public static SharedMemory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SharedMemory();
                }

                return instance;
            }
        }

        public delegate void ALGORITHM_SUPPORT_CALLBACK();
        public ALGORITHM_SUPPORT_CALLBACK OnAlgorithmSupportEvent;

        /// <summary>
        /// Opens only existing objects; if the other process has not created them, the exception is
        /// logged and the fields stay null, and GetSoundData then stops at its null check.
        /// </summary>
        private SharedMemory()
        {
            try
            {
                readerWriterLockSlim = new ReaderWriterLockSlim();
                int MmfOffset = 0;
                int MmfSize = Marshal.SizeOf(typeof(SoundData));
                mmf = MemoryMappedFile.OpenExisting(SHARED_MEMORY_NAME, MemoryMappedFileRights.Read);
                accessor = mmf.CreateViewAccessor(MmfOffset, MmfSize, MemoryMappedFileAccess.Read);
                ReadData = Semaphore.OpenExisting(SOUND_DATA_READ_EVENT, SemaphoreRights.Synchronize);
                WriteData = Semaphore.OpenExisting(SOUND_DATA_WRITE_EVENT, SemaphoreRights.Modify);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.ToString());
            }
        }

        /// <summary>
        /// Static, so it is shared by any code that reads it; a repeat VisualizationInit is ignored
        /// until VisualizationUnInit clears it.
        /// </summary>
        public static bool isInitialized = false;

        public void VisualizationInit()
        {
            lock (InitLock)
            {
                if (isInitialized)
                {
                    Logger.Warn("Has VisualizationInited");
                    return;
                }

                try
                {
                    Logger.Warn("VisualizationInit");
                    isInitialized = true;
                    timer = new Timer(new TimerCallback(ProcessingData), this, 0, period);
                    isDispose = false;
                    // Named exit semaphore with an initial count of 0 and a maximum of 1;
                    // VisualizationUnInit releases it to wake the reader thread.
                    ExitData = new Semaphore(0, 1, SOUND_DATA_EXIT_EVENT);
                    thread = new Thread(GetSoundData)
                    {
                        IsBackground = true
                    };
                    thread.Start();
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex.ToString());
                }
            }
        }

        public static int FilteredSoundBarData = lineMinHeight;
        public static int RawSoundBarData = lineMinHeight;

        /// <summary>
        /// Timer callback. When capture is off and both published values are already 1, it returns
        /// early. The updateOnce flag lets exactly one more pass run after activity stops, so the
        /// accumulators are flushed once before updates pause.
        /// </summary>
        private void ProcessingData(object state)
        {
            try
            {
                if (CommonUtils.GetIsCapture() == false && FilteredSoundBarData == lineMinHeight && RawSoundBarData == lineMinHeight)
                {
                    if (updateOnce == false)
                    {
                        return;
                    }

                    updateOnce = false;
                }
                else
                {
                    updateOnce = true;
                }

                readerWriterLockSlim.EnterWriteLock();
                // Take-and-reset: the next tick starts a fresh average. If no sample arrived since
                // the last tick, 0 is taken and clamped up to 1.
                int tempRawSoundBarData = rawSoundBarData;
                rawSoundBarData = 0;
                int tempFilteredSoundBarData = filteredSoundBarData;
                filteredSoundBarData = 0;

                // Example: an accumulated raw level of 150 is published as 100, and a level of 0
                // as 1.
                tempRawSoundBarData = tempRawSoundBarData < lineMinHeight ? lineMinHeight : tempRawSoundBarData;
                tempRawSoundBarData = tempRawSoundBarData > lineMaxHeight ? lineMaxHeight : tempRawSoundBarData;
                tempFilteredSoundBarData = tempFilteredSoundBarData < lineMinHeight ? lineMinHeight : tempFilteredSoundBarData;
                tempFilteredSoundBarData = tempFilteredSoundBarData > lineMaxHeight ? lineMaxHeight : tempFilteredSoundBarData;

                RawSoundBarData = tempRawSoundBarData;
                FilteredSoundBarData = tempFilteredSoundBarData;
                readerWriterLockSlim.ExitWriteLock();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        private SoundData emptySoundData = new SoundData()
        {
            id = 0,
            rawValue = 0,
            filteredValue = 0,
        };

        /// <summary>
        /// Reader thread. It first writes isAlgorithm = 0 and arms the one-time flag, then loops
        /// until the exit semaphore or isDispose stops it; exceptions inside the loop are logged
        /// and the loop continues.
        /// </summary>
        private void GetSoundData()
        {
            if (ReadData == null || WriteData == null || ExitData == null)
            {
                Logger.Error("Semaphore is null");
                return;
            }

            //初始化共享内存时，判断是否支持算法
            Regist.SetCurrentBridaFenIsAlgorithm(0);
            Logger.Warn($"set isAlgorithm = 0");
            Interlocked.Exchange(ref sign, true);

            while (true)
            {
                if (isDispose)
                {
                    Logger.Warn("isDispose break");
                    break;
                }

                try
                {
                    WaitHandle[] waits = { ReadData, ExitData };
                    int index = WaitHandle.WaitAny(waits);
                    if (index == 0)
                    {
                        if ((bool)sign)
                        {
                            // The first read signal marks the algorithm as present in the registry
                            // and notifies any subscriber, on this reader thread.
                            Regist.SetCurrentBridaFenIsAlgorithm(1);
                            Logger.Warn($"set isAlgorithm = 1");
                            Interlocked.Exchange(ref sign, false);

                            if (OnAlgorithmSupportEvent != null)
                            {
                                OnAlgorithmSupportEvent.Invoke();
                            }
                        }

                        if (accessor.CanRead)
                        {
                            SoundData data = emptySoundData;
                            //read data from mmf
                            accessor.Read(0, out data);

                            readerWriterLockSlim.EnterWriteLock();
                            //processing and filter data
                            id = data.id;
                            // Running average with the newest sample weighted one half; 0 means
                            // the timer has just reset it. Example: samples 40 then 60 give 40 and
                            // then (40+60)/2 = 50.
                            if (rawSoundBarData == 0)
                            {
                                rawSoundBarData = data.rawValue;
                            }
                            else
                            {
                                rawSoundBarData = (rawSoundBarData + data.rawValue) / 2;
                            }

                            if (filteredSoundBarData == 0)
                            {
                                filteredSoundBarData = data.filteredValue;
                            }
                            else
                            {
                                filteredSoundBarData = (filteredSoundBarData + data.filteredValue) / 2;
                            }
                            readerWriterLockSlim.ExitWriteLock();
                        }

                        // The write semaphore is released after every read signal, including when
                        // the view could not be read.
                        WriteData.Release(1);
                    }
                    else
                    {
                        Logger.Warn("ExitData break");
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Sets isDispose and releases the exit semaphore before Join, so the blocked WaitAny
        /// returns and the thread can end; the timer is disposed after the thread is gone.
        /// </summary>
        public void VisualizationUnInit()
        {
            if (thread != null)
            {
                isDispose = true;
                if (ExitData != null)
                {
                    ExitData.Release(1);
                    ExitData.Dispose();
                    ExitData = null;
                }
                thread.Join();
                thread = null;
            }

            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            isInitialized = false;
        }

        /// <summary>
        /// Disposes the lock, view and mapping used by the reader thread and timer, so this belongs
        /// after VisualizationUnInit has stopped them.
        /// </summary>
        public void UnInit()
        {
            if (readerWriterLockSlim != null)
            {
                readerWriterLockSlim.Dispose();
                readerWriterLockSlim = null;
            }
            if (accessor != null)
            {
                accessor.Dispose();
                accessor = null;
            }
            if (mmf != null)
            {
                mmf.Dispose();
                mmf = null;
            }
        }

        /// <summary>
        /// Alternative input path carrying "id,raw,filtered" text. Only the filtered value is used,
        /// and it is published directly without averaging. Example: "7,30,120" sets
        /// FilteredSoundBarData to 100.
        /// </summary>
        public void OnSoundBarDataReceived(string message)
        {
            try
            {
                readerWriterLockSlim.EnterWriteLock();
                try
                {
                    SoundData data = DecodeData(message);
                    int tempFilteredSoundBarData = data.filteredValue;
                    tempFilteredSoundBarData = tempFilteredSoundBarData < lineMinHeight ? lineMinHeight : tempFilteredSoundBarData;
                    tempFilteredSoundBarData = tempFilteredSoundBarData > lineMaxHeight ? lineMaxHeight : tempFilteredSoundBarData;
                    FilteredSoundBarData = tempFilteredSoundBarData;
                }
                finally
                {
                    // DecodeData throws on a null or non-numeric message; the lock must not stay held.
                    readerWriterLockSlim.ExitWriteLock();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        private const int soundDataSize = 3;

        /// <summary>
        /// Expects exactly three comma-separated numbers. Any other field count returns the
        /// all-zero sample, which the caller clamps to 1; a non-numeric field throws from Parse.
        /// </summary>
        public SoundData DecodeData(string str)
        {
            SoundData data = emptySoundData;
            string[] format = str.Split(',');
            if (format.Length == soundDataSize)
            {
                data.id = ulong.Parse(format[0]);
                data.rawValue = int.Parse(format[1]);
                data.filteredValue = int.Parse(format[2]);
            }

            return data;
        }

        private ulong id;
        private int rawSoundBarData = 0;
        private int filteredSoundBarData = 0;
    }
}
