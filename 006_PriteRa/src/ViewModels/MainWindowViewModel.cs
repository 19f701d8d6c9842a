/*
 * Drives the main window. It builds the three pages once and exposes a navigation command that
 * swaps which page the shared Model shows, updating the tab picture to match. Init starts
 * shared-memory visualization when supported, initializes the wrapper, sets the title and opens
 * the microphone or speaker tab. Uninit releases the same resources. Model is static so
 * ChangeModePicture works without an instance, and each new MainWindowViewModel replaces it.
 */
using PriteRa.Common;
using SharedMemory = SmartSound.Common.SharedMemory;
using CommandBase = SmartSound.Common.CommandBase;
using PriteRa.Models;
using PriteRa.Views;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PriteRa.ViewModels
{
    /// <summary>
    /// MainWindow界面ViewModel
    /// </summary>
    internal class MainWindowViewModel
    {
        /// <summary>
        /// Static, so static callers always see the Model of the most recently constructed view
        /// model.
        /// </summary>
        public static MainWindowModel Model { get; set; }
        private readonly SpeakerPage speakerPage;
        private readonly HeadphonePage headphonePage;
        private readonly MicrophonePage microphonePage;
        public CommandBase NaviChangeCommand { get; set; }

        public MainWindowViewModel()
        {
            Model = new MainWindowModel();
            Model.TabFontSize = CommonUtils.TabFontSize;
            // Each page is created once here and reused, so switching tabs back returns the same
            // page instance.
            speakerPage = new SpeakerPage();
            headphonePage = new HeadphonePage();
            microphonePage = new MicrophonePage();
            NaviChangeCommand = new CommandBase((o) => Navigate(o));
        }

        public void Init()
        {
            Logger.Warn("MainWindowViewModel Init!", "Init");
            // Visualization starts only when version 3 is supported, and Uninit tests the same
            // condition before releasing it.
            if (CommonUtils.IsSupportVersion3())
            {
                Logger.Warn("Use SharedMemory", "Init");
                SharedMemory.Instance.VisualizationInit();
            }
            
            Wraper.InitBridaFenWraper();

            Model.TitleStr = CommonUtils.TitleStr;

            if (CommonUtils.IsOpenMicrophonePage)
            {
                Navigate("Microphone");
            }
            else
            {
                Navigate("Speaker");
            }
        }

        public void Uninit()
        {
            if (CommonUtils.IsSupportVersion3())
            {
                SharedMemory.Instance.VisualizationUnInit();
            }
            Wraper.UninitBridaFenWraper();
            Logger.Warn("MainWindowViewModel Uninit Success!", "Uninit");
        }

        /// <summary>
        /// Unknown names fall back to the speaker page, but ChangeModePicture still receives the
        /// raw name, so the picture key always follows what was passed.
        /// </summary>
        private void Navigate(object obj)
        {
            try
            {
                switch (obj.ToString())
                {
                    case "Speaker":
                        Model.CurTabMode = MainWindowModel.TabMode.SPEAKER;
                        Model.MainContent = speakerPage;
                        break;
                    case "Headphone":
                        Model.CurTabMode = MainWindowModel.TabMode.HEADPHONE;
                        Model.MainContent = headphonePage;
                        break;
                    case "Microphone":
                        // Re-selecting the microphone tab returns early and skips the picture
                        // update and the log; the speaker and headphone tabs reassign content
                        // every time.
                        if(Model.CurTabMode == MainWindowModel.TabMode.MICROPHONE)
                        {
                            return;
                        }
                        Model.CurTabMode = MainWindowModel.TabMode.MICROPHONE;
                        Model.MainContent = microphonePage;
                        break;
                    default:
                        Model.CurTabMode = MainWindowModel.TabMode.SPEAKER;
                        Model.MainContent = speakerPage;
                        break;
                }

                ChangeModePicture(obj.ToString());
                Logger.Warn("Tab Switched to " + obj.ToString() + " Success!", "Navigate");
            }
            catch
            {
                // Any exception inside the switch or the picture lookup is logged here instead of
                // propagating to the command.
                Logger.Error("Tab Switched to " + obj.ToString() + " Failed!", "Navigate");
            }
        }

        public static void ChangeModePicture(string obj)
        {
            // Reads the application resource keyed by name plus "Image", so "Headphone" reads
            // "HeadphoneImage". A missing key leaves PictureSource null, and a resource of another
            // type throws InvalidCastException.
            Model.PictureSource = (BitmapImage)Application.Current.Resources[obj + "Image"];
        }
    }
}
