/*
 * Bindable state for the microphone page. Each setter stores its value and raises PropertyChanged
 * by name without an equality check, so every assignment notifies, even an unchanged one. A mode
 * selection appears both as Visibility values, which decide what is shown, and as bools, which
 * decide which radio button is checked; MicrophoneViewModel keeps these pairs consistent. Unset
 * Visibility fields start as Visible, the enum's zero value.
 */
using System.Windows;

namespace SmartSound.Models
{
    internal class MicrophoneModel : Common.NotifyBase
    {
        /// <summary>
        /// SetCurrentMicrophoneMode sets this and the silent-space field together, so at most one
        /// of the two is Visible after that call.
        /// </summary>
        private Visibility microphoneModePureVocal;
        private Visibility microphoneModeSilentSpace;
        /// <summary>
        /// Visible means peer noise reduction is on; the PEER_NR command toggles it, and it is
        /// stored in the registry as 1 or 0.
        /// </summary>
        private Visibility microphoneModePeerNr;
        /// <summary>
        /// True for SILENT_SPACE or PURE_VOCAL, while microphoneModeHD is true only for
        /// HD_FIDELITY; power save forces NR false and HD true without changing the saved mode.
        /// </summary>
        private bool microphoneModeNR;
        private bool microphoneModeHD;
        /// <summary>
        /// Mirrors microphoneModeNR as a Visibility, so the NR panel shows exactly when NR is
        /// checked.
        /// </summary>
        private Visibility visibleStatusNR;
        private Visibility visibleStatusHD;
        /// <summary>
        /// Starts true, so InitMicrophoneMode keeps the saved intelligent mode until a headset
        /// reading sets it false.
        /// </summary>
        private bool isCaptureHeadphone = true;
        /// <summary>
        /// Collapsed when the peer-NR enable status reads 0, which also forces peer NR off.
        /// </summary>
        private Visibility isSupportPeerNR;
        /// <summary>
        /// Starts collapsed and is shown only while power saving is supported and on.
        /// </summary>
        private Visibility powerSaveVisibleStatus = Visibility.Collapsed;
        /// <summary>
        /// Set to false while power saving is on, which disables the NR radio button.
        /// </summary>
        private bool isNRRadioButtonEnabled = true;
        public Visibility MicrophoneModePureVocal
        {
            get
            {
                return microphoneModePureVocal;
            }
            set
            {
                microphoneModePureVocal = value;
                DoNotify("MicrophoneModePureVocal");
            }
        }
        public Visibility MicrophoneModeSilentSpace
        {
            get
            {
                return microphoneModeSilentSpace;
            }
            set
            {
                microphoneModeSilentSpace = value;
                DoNotify("MicrophoneModeSilentSpace");
            }
        }

        public Visibility MicrophoneModePeerNr
        {
            get
            {
                return microphoneModePeerNr;
            }
            set
            {
                microphoneModePeerNr = value;
                DoNotify("MicrophoneModePeerNr");
            }
        }

        public bool MicrophoneModeNR
        {
            get
            {
                return microphoneModeNR;
            }
            set
            {
                microphoneModeNR = value;
                DoNotify("MicrophoneModeNR");
            }
        }
        public bool MicrophoneModeHD
        {
            get
            {
                return microphoneModeHD;
            }
            set
            {
                microphoneModeHD = value;
                DoNotify("MicrophoneModeHD");
            }
        }
        public Visibility VisibleStatusNR
        {
            get
            {
                return visibleStatusNR;
            }
            set
            {
                visibleStatusNR = value;
                DoNotify("VisibleStatusNR");
            }
        }

        public Visibility VisibleStatusHD
        {
            get
            {
                return visibleStatusHD;
            }
            set
            {
                visibleStatusHD = value;
                DoNotify("VisibleStatusHD");
            }
        }
        public bool IsCaptureHeadphone
        {
            get
            {
                return isCaptureHeadphone;
            }
            set
            {
                isCaptureHeadphone = value;
                DoNotify("IsCaptureHeadphone");
            }
        }

        public Visibility IsSupportPeerNR
        {
            get
            {
                return isSupportPeerNR;
            }
            set
            {
                isSupportPeerNR = value;
                DoNotify("IsSupportPeerNR");
            }
        }
        public Visibility PowerSaveVisibleStatus
        {
            get
            {
                return powerSaveVisibleStatus;
            }
            set
            {
                powerSaveVisibleStatus = value;
                DoNotify("PowerSaveVisibleStatus");
            }
        }

        public bool IsNRRadioButtonEnabled
        {
            get
            {
                return isNRRadioButtonEnabled;
            }
            set
            {
                isNRRadioButtonEnabled = value;
                DoNotify("IsNRRadioButtonEnabled");
            }
        }

        public MicrophoneModel()
        {
        }
    }
}
