/*
 * Wraps a native recognition engine and its callback object, both held as raw pointers, and
 * exposes recognition results, error codes and captured sample levels as .NET events. Each event
 * keeps its own multicast delegate field. Handlers are added and removed with Delegate.Combine and
 * Delegate.Remove, and each event is fired only through its matching public raise_ method.
 * Dispose(true) hands teardown to cku, and Dispose(false) does nothing here.
 */
using std;
using msclr.interop;
using System;

namespace SmartAudioModelWraper
{
    public partial class AudioRecEngineW : IDisposable
    {
        private unsafe void* nativePtr;
        private unsafe void* nativeCbPtr;
        private AudioRecOnRecognized onRecognized;
        private AudioRecOnError onError;
        private AudioRecOnCapturedSample onCapturedSample;
        public event AudioRecOnRecognized OnRecognized
        {
            add
            {
                // Combine with a null field simply returns value, so the first subscriber needs no
                // special case; removing the last handler sets the field back to null.
                onRecognized = (AudioRecOnRecognized)Delegate.Combine(onRecognized, value);
            }
            remove
            {
                onRecognized = (AudioRecOnRecognized)Delegate.Remove(onRecognized, value);
            }
        }

        /// <summary>
        /// With no subscribers the field is null and raising does nothing; otherwise every combined
        /// handler runs in subscription order, and one that throws stops the later ones.
        /// </summary>
        public void raise_OnRecognized(RecognizeResultW result)
        {
            if (onRecognized != null)
            {
                onRecognized(result);
            }
        }

        public event AudioRecOnError OnError
        {
            add
            {
                onError = (AudioRecOnError)Delegate.Combine(onError, value);
            }
            remove
            {
                onError = (AudioRecOnError)Delegate.Remove(onError, value);
            }
        }

        public void raise_OnError(long errCode)
        {
            if (onError != null)
            {
                onError(errCode);
            }
        }

        public event AudioRecOnCapturedSample OnCapturedSample
        {
            add
            {
                onCapturedSample = (AudioRecOnCapturedSample)Delegate.Combine(onCapturedSample, value);
            }
            remove
            {
                onCapturedSample = (AudioRecOnCapturedSample)Delegate.Remove(onCapturedSample, value);
            }
        }

        public void raise_OnCapturedSample(float sampleRange)
        {
            if (onCapturedSample != null)
            {
                onCapturedSample(sampleRange);
            }
        }

        /// <summary>
        /// Both pointers are stored as given, with no null check, and the events start with no
        /// handlers.
        /// </summary>
        internal unsafe AudioRecEngineW(IAudioRecEngine *nativeModel, IAudioRecEngineCb *nativeCb)
        {
            nativePtr = null;
            nativeCbPtr = null;
            onRecognized = null;
            onError = null;
            onCapturedSample = null;
            nativePtr = nativeModel;
            nativeCbPtr = nativeCb;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                cku();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
