/*
 * Checks whether the camera, microphone and speaker capturers respond by polling RecorderTrans up
 * to three times each, with a short sleep and a warning log after each failed attempt. The camera
 * check also needs the frame count to move between samples, and it treats a negative frame count
 * as success.
 */
using System;
using System.ServiceProcess;
using WeLook.Common;
using System.Threading;

namespace WeLook.Devices
{
    class DeviceDetection
    {
        /// <summary>
        /// Attempts per check before it reports failure.
        /// </summary>
        private const int CHECK_LIMIT = 3; // 连续检测阈值

        public static Boolean CheckCamera()
        {
            long last_count = RecorderTrans.CameraAcquireFrameCount();
            // A negative frame count makes the check return true at once, both here and inside the
            // loop.
            if (last_count < 0)
            {
                return true;
            }

            int times = 0;
            // Post-increment gives times = 1, 2, 3 inside the loop, so there are three attempts;
            // on the fourth test 3 < 3 fails.
            while (times++ < CHECK_LIMIT)
            {
                Thread.Sleep(100);
                long current_count = RecorderTrans.CameraAcquireFrameCount();
                if (current_count < 0)
                {
                    return true;
                }
                // Success needs both a zero inspection result and a frame count that differs from
                // the first sample. last_count is never updated, so with counts 10, 10, 10, 10 the
                // method returns false after about 300 ms.
                if (0 == RecorderTrans.InspectCameraCapturer())
                {
                    if (last_count != current_count)
                    {
                        return true;
                    }
                }
                LogTools.LOGGER_WARN("check camera last count :" + last_count + "current count: " + current_count);
                LogTools.LOGGER_WARN("check camera last count :" + times);
            }

            return false;
        }

        public static Boolean CheckMicrophone()
        {
            int times = 0;
            while (times++ < CHECK_LIMIT)
            {
                // Returns true on the first zero result; otherwise it waits 50 ms and retries. The
                // speaker check below follows the same pattern.
                int ret = RecorderTrans.InspectMicrophoneCapturer();
                if (0 == ret)
                {
                    return true;
                }
                Thread.Sleep(50);
                LogTools.LOGGER_WARN("check Mic inspect times :" + times + " ret:" + ret);
            }

            return false;
        }

        public static Boolean CheckSpeaker()
        {
            int times = 0;
            while (times++ < CHECK_LIMIT)
            {
                int ret = RecorderTrans.InspectSpeakerCapturer();
                if (0 == ret)
                {
                    return true;
                }
                Thread.Sleep(50);
                LogTools.LOGGER_WARN("check Speaker inspect times :" + times + " ret:" + ret);
            }

            return false;
        }
    }
}
