namespace WebViewer
{
    /// <summary>
    /// The start command, read apart from the windows.
    /// </summary>
    static class StartupArgs
    {
        /// <summary>
        /// Fills startup_para from \nfc w h videoUrl nfcImage phoneType funcUrl, \normal w h url or
        /// \timeback w h url img phone funcUrl 0|1. False when the mode has too few arguments, a
        /// number does not parse or the switch is unknown.
        /// </summary>
        public static bool Parse(string[] args, ref APP_STARTUP_PARA startup_para)
        {
            bool flag = false;

            try
            {
                // The first argument is the mode switch with a literal leading backslash. nfc
                // needs 7 arguments, normal 4 and timeback 8; any extra ones are ignored.
                if (args.Length >= 1)
                {
                    if (args[0] == "\\nfc")
                    {
                        startup_para.video_type = VIDEO_TYPE.NFC_VIDEO;

                        if (args.Length >= 7)
                        {
                            startup_para.width = int.Parse(args[1]);
                            startup_para.height = int.Parse(args[2]);
                            startup_para.video_url = args[3];
                            startup_para.nfc_image = args[4];
                            startup_para.phone_type = args[5];
                            startup_para.func_url = args[6];
                            flag = true;
                        }
                    }
                    else if (args[0] == "\\normal")
                    {
                        startup_para.video_type = VIDEO_TYPE.VIDEO_ONLY;

                        if (args.Length >= 4)
                        {
                            startup_para.width = int.Parse(args[1]);
                            startup_para.height = int.Parse(args[2]);
                            startup_para.video_url = args[3];

                            flag = true;
                        }
                    }
                    else if (args[0] == "\\timeback")
                    {
                        startup_para.video_type = VIDEO_TYPE.VIDEO_TIME_BACK;

                        if (args.Length >= 8)
                        {
                            startup_para.width = int.Parse(args[1]);
                            startup_para.height = int.Parse(args[2]);
                            startup_para.video_url = args[3];
                            startup_para.nfc_image = args[4];
                            startup_para.phone_type = args[5];
                            startup_para.func_url = args[6];
                            // The integer is cast straight to SwitchState, where 0 is OFF and 1 is
                            // ON.
                            startup_para.switch_state = (SwitchState)int.Parse(args[7]);
                            flag = true;
                        }
                    }
                }
            }
            catch
            {

            }

            return flag;
        }
    }
}
