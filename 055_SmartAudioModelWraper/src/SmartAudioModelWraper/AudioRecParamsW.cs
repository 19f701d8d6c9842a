/*
 * Holds the settings for one recognition run: capture source, audio model, process mode,
 * translation and multi-person flags, source and target language, file path and user id. Each
 * value has a get/set pair that stores or returns it as is, with no checks, so a setter accepts
 * null and any enum value. Dispose holds no resources and only suppresses finalization.
 */
using System;

namespace SmartAudioModelWraper
{
    public class AudioRecParamsW : IDisposable
    {
        private AudioCaptureSrcW captureSrc;
        private AudioModelW audioModel;
        private AudioProcessModeW mode;
        private bool isTranslate;
        private bool multiPersonMod;
        private string srcLan;
        private string targetLan;
        private string filePath;
        private string userId;

        /// <summary>
        /// Defaults are microphone capture, the NORMAL model and the AUDIO_PROCESS_DEFAULT mode,
        /// with translation and multi-person mode off and every string empty rather than null.
        /// </summary>
        public AudioRecParamsW()
        {
            captureSrc = AudioCaptureSrcW.MIC;
            audioModel = AudioModelW.NORMAL;
            mode = AudioProcessModeW.AUDIO_PROCESS_DEFAULT;
            isTranslate = false;
            multiPersonMod = false;
            // One empty string is shared by all four text fields, so the string getters return
            // null only after a setter was given null.
            string p = "";
            srcLan = p;
            targetLan = p;
            filePath = p;
            userId = p;
        }

        public AudioCaptureSrcW GetCaptureSrc()
        {
            return captureSrc;
        }

        public void SetCaptureSrc(AudioCaptureSrcW value)
        {
            captureSrc = value;
        }

        public bool GetIsTranslate()
        {
            return isTranslate;
        }

        public void SetIsTranslate(bool value)
        {
            isTranslate = value;
        }

        public string GetSrcLan()
        {
            return srcLan;
        }

        public void SetSrcLan(string value)
        {
            srcLan = value;
        }

        public string GetTargetLan()
        {
            return targetLan;
        }

        public void SetTargetLan(string value)
        {
            targetLan = value;
        }

        public AudioModelW GetAudioModel()
        {
            return audioModel;
        }

        public void SetAudioModel(AudioModelW value)
        {
            audioModel = value;
        }

        public bool GetMultiPersonMod()
        {
            return multiPersonMod;
        }

        /// <summary>
        /// Pairs with GetMultiPersonMod despite the differing name; both use the multiPersonMod
        /// field.
        /// </summary>
        public void SetMultiPersonMode(bool value)
        {
            multiPersonMod = value;
        }

        public string GetFilePath()
        {
            return filePath;
        }

        public void SetFilePath(string value)
        {
            filePath = value;
        }

        public string GetUserId()
        {
            return userId;
        }

        public void SetUserId(string value)
        {
            userId = value;
        }

        public AudioProcessModeW GetAudioProcessMode()
        {
            return mode;
        }

        /// <summary>
        /// The parameter hides the field of the same name, so the field is reached through this.
        /// </summary>
        public void SetAudioProcessMode(AudioProcessModeW mode)
        {
            this.mode = mode;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
