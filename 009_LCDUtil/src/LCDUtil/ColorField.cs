/*
 * Keeps one shared record of the active color gamut mode and maps mode and result pairs to
 * resource-string keys for descriptions and error messages. Instance builds the object on first
 * call: it reads the stored mode, runs the native color-field init and sets up config sync for the
 * natural-color feature. ColorFieldSwitch decides the eBook side effects and calls
 * SetColorFieldMode, which pushes the mode to the driver, persists it, reports it and clears the
 * first-use flag. SyncSysColorFieldMode instead pulls the mode the system reports. Every one of
 * these reads and updates currentColorFieldMode, which SetColorFieldMode changes only after the
 * driver call succeeds.
 */
using LCDUtil.CSharpAdapter;
using System.Collections.Generic;

namespace LCDUtil
{
    public class ColorField
    {
        /// <summary>
        /// Starts as MODE_BUTT, which this class treats as no mode: SyncSysColorFieldMode ignores
        /// it and ColorFieldSwitch reads it as no override. The constructor replaces it with the
        /// stored mode.
        /// </summary>
        private ColorFieldMode currentColorFieldMode = ColorFieldMode.MODE_BUTT;
        private static ColorField instance = null;

        /// <summary>
        /// Keyed by CreatKey(mode, desktop), where true picks the desktop text and false the
        /// notebook text. Native, P3 and sRGB have separate notebook keys, while the other modes
        /// map both flags to the same key. Dictionary initializers call Add, so a duplicate key
        /// would throw while the type initializes, and every use of ColorField would then fail.
        /// </summary>
        private static Dictionary<int, string> colorFieldDescription = new Dictionary<int, string>()
        {
            { CreatKey(ColorFieldMode.DEFAULT_MODE, true), "ColorFieldNative_Description" },
            { CreatKey(ColorFieldMode.DEFAULT_MODE, false), "ColorFieldNative_Description_NoteBook" },
            { CreatKey(ColorFieldMode.P3_MODE, true), "ColorFieldP3_Description" },
            { CreatKey(ColorFieldMode.P3_MODE, false), "ColorFieldP3_Description_NoteBook" },
            { CreatKey(ColorFieldMode.SRGB_MODE, true), "ColorFieldSrgb_Description" },
            { CreatKey(ColorFieldMode.SRGB_MODE, false), "ColorFieldSrgb_Description_NoteBook" },
            { CreatKey(ColorFieldMode.WEB_MODE, true), "ColorFieldWeb_Description" },
            { CreatKey(ColorFieldMode.DIGITAL_MODE, true), "ColorFieldDigital_Description" },
            { CreatKey(ColorFieldMode.PHOTO_MODE, true), "ColorFieldPhoto_Description" },
            { CreatKey(ColorFieldMode.DESIGN_MODE, true), "ColorFieldDesign_Description" },
            { CreatKey(ColorFieldMode.EBOOK_MODE, true), "ColorFieldEbook_Description" },
            { CreatKey(ColorFieldMode.HDTV_MODE, true), "ColorFieldHDTV_Description" },
            { CreatKey(ColorFieldMode.DIGITAL_D65_MODE, true), "ColorFieldDigitalD65_Description" },
            { CreatKey(ColorFieldMode.ADOBE_MODE, true), "ColorFieldAdobe_Description" },
            { CreatKey(ColorFieldMode.USRDESIGN_MODE, true), "ColorFieldUsrDesign_Description" },
            { CreatKey(ColorFieldMode.WEB_MODE, false), "ColorFieldWeb_Description" },
            { CreatKey(ColorFieldMode.DIGITAL_MODE, false), "ColorFieldDigital_Description" },
            { CreatKey(ColorFieldMode.PHOTO_MODE, false), "ColorFieldPhoto_Description" },
            { CreatKey(ColorFieldMode.DESIGN_MODE, false), "ColorFieldDesign_Description" },
            { CreatKey(ColorFieldMode.EBOOK_MODE, false), "ColorFieldEbook_Description" },
            { CreatKey(ColorFieldMode.HDTV_MODE, false), "ColorFieldHDTV_Description" },
            { CreatKey(ColorFieldMode.DIGITAL_D65_MODE, false), "ColorFieldDigitalD65_Description" },
            { CreatKey(ColorFieldMode.ADOBE_MODE, false), "ColorFieldAdobe_Description" },
            { CreatKey(ColorFieldMode.USRDESIGN_MODE, false), "ColorFieldUsrDesign_Description" }
        };

        /// <summary>
        /// Keyed by CreatKey(mode, result) for three failure results per mode. Every
        /// RET_SET_DISPLAY_FAILED entry shares the generic transfer-failure key, and GetErrorText
        /// also falls back to that key for any pair not listed here.
        /// </summary>
        private static Dictionary<int, string> colorFieldErrorText = new Dictionary<int, string>()
        {
            { CreatKey(ColorFieldMode.DEFAULT_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_NativeIccMissAttention" },
            { CreatKey(ColorFieldMode.DEFAULT_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_NativeIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.DEFAULT_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.P3_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_P3IccMissAttention" },
            { CreatKey(ColorFieldMode.P3_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_P3IccFalsifyAttention" },
            { CreatKey(ColorFieldMode.P3_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.SRGB_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_SrgbIccMissAttention" },
            { CreatKey(ColorFieldMode.SRGB_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_SrgbIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.SRGB_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.WEB_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_WebIccMissAttention" },
            { CreatKey(ColorFieldMode.WEB_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_WebIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.WEB_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.DIGITAL_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_DigitalDCIIccMissAttention" },
            { CreatKey(ColorFieldMode.DIGITAL_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_DigitalDCIIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.DIGITAL_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.PHOTO_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_PhotoIccMissAttention" },
            { CreatKey(ColorFieldMode.PHOTO_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_PhotoIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.PHOTO_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.DESIGN_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_DesignIccMissAttention" },
            { CreatKey(ColorFieldMode.DESIGN_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_DesignIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.DESIGN_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.EBOOK_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_EbookIccMissAttention" },
            { CreatKey(ColorFieldMode.EBOOK_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_EbookIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.EBOOK_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.HDTV_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_HDTVIccMissAttention" },
            { CreatKey(ColorFieldMode.HDTV_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_HDTVIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.HDTV_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.DIGITAL_D65_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_DigitalD65IccMissAttention" },
            { CreatKey(ColorFieldMode.DIGITAL_D65_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_DigitalD65IccFalsifyAttention" },
            { CreatKey(ColorFieldMode.DIGITAL_D65_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.ADOBE_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_AdobeIccMissAttention" },
            { CreatKey(ColorFieldMode.ADOBE_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_AdobeIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.ADOBE_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" },

            { CreatKey(ColorFieldMode.USRDESIGN_MODE, ResultT.RET_ICC_FILE_NOT_FOUND), "ColorField_UsrDesignIccMissAttention" },
            { CreatKey(ColorFieldMode.USRDESIGN_MODE, ResultT.RET_ICC_FALSIFIED), "ColorField_UsrDesignIccFalsifyAttention" },
            { CreatKey(ColorFieldMode.USRDESIGN_MODE, ResultT.RET_SET_DISPLAY_FAILED), "ColorField_ColorModeTransFailAttention" }
        };

        private ColorField()
        {
            // MODE_BUTT is passed as the argument to the config read. The value returned seeds
            // currentColorFieldMode before Init runs.
            currentColorFieldMode = ConfigApi.GetColorFieldCurrentMode(ColorFieldMode.MODE_BUTT);
        }

        /// <summary>
        /// Lazily creates the single instance. The order is fixed: the constructor reads the stored
        /// mode, Init calls the native init, then config sync for the natural-color feature is set
        /// up. An Init failure is only logged, so the instance is still created and returned.
        /// </summary>
        public static ColorField Instance()
        {
            if (instance == null)
            {
                instance = new ColorField();
                instance.Init();
                ConfigApi.InitConfigSyncObject(FeatureType.FEATURE_TYPE_NATURAL_COLOR);
            }

            return instance;
        }

        #region Key
        /// <summary>
        /// create the key to find the content
        /// </summary>
        /// <param name="a">the first type</param>
        /// <param name="b">the second type</param>
        /// <returns>dictionary key</returns>
        private static int CreatKey<T, U>(T a, U b)
        {
            // Puts a above the low 8 bits and b in the low 8 bits, using Convert.ToInt32 so that
            // both enums and bools convert (true gives 1, false gives 0). If a mode's value were
            // 3, desktop true would give (3 << 8) | 1 = 769 and false would give 768. Keys stay
            // distinct only while b fits in 0 to 255, since a larger b spills into the mode bits.
            return (System.Convert.ToInt32(a) << 8) | System.Convert.ToInt32(b);
        }
        #endregion

        #region Descirption
        /// <summary>
        /// Obtain the Descirption Result
        /// </summary>
        /// <param name="mode">color field mode</param>
        /// <param name="desktop">if true: desktop abount the color field</param>
        /// <returns>all color modes' description</returns>
        public string GetDescription(ColorFieldMode mode, bool desktop)
        {
            string value = null;

            #region true case
            // TryGetValue sets value to null on a miss. An unmapped pair such as MODE_BUTT
            // therefore returns null, and callers must handle that.
            colorFieldDescription.TryGetValue(CreatKey(mode, desktop), out value);
            #endregion
            return value;
        }
        #endregion

        #region Error Text
        /// <summary>
        /// Obtain the Error Text which result in the error
        /// </summary>
        /// <param name="mode">color field mode</param>
        /// <param name="ret">error type</param>
        /// <returns>error text information</returns>
        public string GetErrorText(ColorFieldMode mode, ResultT ret)
        {
            string value = null;
            colorFieldErrorText.TryGetValue(CreatKey(mode, ret), out value);
            // Unlike GetDescription, this never returns null: any unlisted pair, such as a success
            // code or MODE_BUTT, gets the generic transfer-failure key.
            if (value == null) 
            {
                value = "ColorField_ColorModeTransFailAttention";
            }

            return value;
        }
        #endregion

        #region Init
        /// <summary>
        /// call colorfield dll init function
        /// </summary>
        private void Init()
        {
            // A non-success result is logged and otherwise ignored, so Instance carries on and
            // still sets up config sync.
            if (FunctionApi.InitColorField() != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[ColorField] Init param info failed");
            }
        }
        #endregion

        #region current ColorField method
        /// <summary>
        /// take the current ColorField
        /// </summary>
        public ColorFieldMode CurrentColorFieldMode
        {
            get
            {
                return currentColorFieldMode;
            }
        }
        #endregion

        /// <summary>
        /// Handle the first use configuration of the default mode
        /// </summary>
        private void ProcessDefaultMode()
        {
            ResultT result = ResultT.RET_SUCCESS;
            // Does not depend on the mode. It only clears the color-field first-use flag, and only
            // while that flag is not already TYPE_NO, so calls after the first write nothing. A
            // failed write is logged but not passed to the caller.
            if (FeatureManager.IsFirstUse(FeatureType.FEATURE_TYPE_COLOR_FIELD) != SupportType.TYPE_NO)
            {
                result = FeatureManager.SetFirstUseState(FeatureType.FEATURE_TYPE_COLOR_FIELD, SupportType.TYPE_NO);
                if (result != ResultT.RET_SUCCESS)
                {
                    Logger.LoggerError("[ColorField] ProcessDefaultMode error, ret is " + result);
                }
            }
        }

        #region sync sys colorfiled
        /// <summary>
        /// Synchronize the color gamut mode in the system
        /// </summary>
        /// <returns>Returns the color gamut mode that was actually synchronized</returns>
        public ColorFieldMode SyncSysColorFieldMode()
        {
            ResultT result = ResultT.RET_SUCCESS;
            ColorFieldMode realColorFieldMode = FunctionApi.SyncSysColorField();
            // State changes only when the system mode differs from the cached one and is not
            // MODE_BUTT. A MODE_BUTT from the native call leaves everything untouched but is still
            // returned, so callers must check for it.
            if (realColorFieldMode != currentColorFieldMode && realColorFieldMode != ColorFieldMode.MODE_BUTT)
            {
                result = ConfigApi.SetColorFieldCurrentMode(realColorFieldMode);
                if (result != ResultT.RET_SUCCESS)
                {
                    Logger.LoggerError("[ColorField] SetColorFieldCurrentMode error,ret is " + result);
                }

                // The field is updated even if persisting failed, so the in-memory mode follows
                // the system while the stored mode may not.
                currentColorFieldMode = realColorFieldMode;
                ProcessDefaultMode();                
            }

            return realColorFieldMode;
        }
        #endregion

        #region Set Color Filed Modes
        /// <summary>
        /// Set the ColorField mode to the hardware driver
        /// </summary>
        /// <param name="mode">ColorField mode</param>
        /// <returns>ResultT</returns>
        public ResultT SetColorFieldMode(ColorFieldMode mode)
        {
            // The driver call comes first. On failure the method returns before it touches the
            // first-use flag, config, reports or currentColorFieldMode, so the cached mode still
            // names the previous mode.
            ResultT ret = FunctionApi.SetColorField(mode);
            if (ret != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[ColorField] SetColorFieldMode error, ret is " + ret);
                return ret;
            }
            ProcessDefaultMode();

            // A persist failure is only logged. The method still returns success, because ret
            // holds the driver result.
            if (ConfigApi.SetColorFieldCurrentMode(mode) != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[ColorField] SetColorFieldCurrentMode error, mode is " + mode);
            }

            DataReportHelper.DataReportColorFieldMode(mode);

            DataReportHelper.WhitePointEnableReport();

            // Updated last, after every side effect, so CurrentColorFieldMode shows the new mode
            // only once the driver has accepted it.
            currentColorFieldMode = mode;

            return ret;
        }
        #endregion

        #region Switch ColorFiled
        /// <summary>
        /// switch colorfield diplay mode 
        /// </summary>
        /// <param name="mode">the mode want to switch</param>
        /// <param name="currentMode">current mode</param>
        /// <returns>switch the mode</returns>
        public ResultT ColorFieldSwitch(ColorFieldMode mode, ColorFieldMode currentMode = ColorFieldMode.MODE_BUTT)
        {
            ResultT ret = ResultT.RET_SUCCESS;

            // A caller-supplied currentMode overwrites the cached mode before any comparison.
            // MODE_BUTT, the default, means the cached value is kept.
            if (currentMode != ColorFieldMode.MODE_BUTT)
            {
                currentColorFieldMode = currentMode;
            }

            // Switching to the mode that is already active returns at once, except for the
            // user-design mode, which always continues through the steps below.
            if (CurrentColorFieldMode == mode && mode != ColorFieldMode.USRDESIGN_MODE)
            {
                return ResultT.RET_SUCCESS;
            }

            int isNeedUpdate;
            bool isRestoreDefTemperature;

            // isNeedUpdate is 1 when either the old or the new mode is EBOOK, so EBOOK to SRGB and
            // P3 to EBOOK give 1 and P3 to SRGB gives 0. It gates the natural-color notification
            // below.
            if (CurrentColorFieldMode != ColorFieldMode.EBOOK_MODE && mode != ColorFieldMode.EBOOK_MODE)
            {
                isNeedUpdate = 0;
            }
            else
            {
                isNeedUpdate = 1;
            }

            // True only when leaving EBOOK, as in EBOOK to SRGB. Entering EBOOK, or switching
            // between two non-EBOOK modes, gives false.
            isRestoreDefTemperature = (CurrentColorFieldMode == ColorFieldMode.EBOOK_MODE && mode != ColorFieldMode.EBOOK_MODE);
            // The user-design mode is not sent to the driver here: only the cached field changes
            // and ret stays success. UserDesign.ColorFieldSwitch(string) is the method that calls
            // SetUserColorField.
            if (mode == ColorFieldMode.USRDESIGN_MODE)
            {
                currentColorFieldMode = mode;
                ret = ResultT.RET_SUCCESS;
            }
            else
            {
                ret = SetColorFieldMode(mode);
            }

            // Runs after the switch, so it reads the mode now cached. A successful switch into
            // EBOOK sets the 3D color temperature to the values shown. A failed switch away from
            // EBOOK leaves EBOOK cached, so this call runs in that case as well.
            if (CurrentColorFieldMode == ColorFieldMode.EBOOK_MODE)
            {
                ColorTemperature3DInfo inputParam = new ColorTemperature3DInfo(1.0, 1.0, 1.0, 0, 0);
                if (FunctionApi.Set3DColorTemperature(ref inputParam) != ResultT.RET_SUCCESS)
                {
                    Logger.LoggerError("Set3DColorTemperature error");
                }
            }

            // Restoring the stored color temperature needs both a move out of EBOOK and a
            // successful switch. A failed switch out of EBOOK leaves the temperature as it was.
            if (isRestoreDefTemperature && ret == ResultT.RET_SUCCESS)
            {
                ColorTemperatureBase colorTemperatureBase = new ColorTemperatureBase();
                colorTemperatureBase.RestoreCurrentTemperature();
            }

            // Notifies natural-color listeners only for successful switches that enter or leave
            // EBOOK. In the user-design path ret is always success.
            if (isNeedUpdate != 0 && ret == ResultT.RET_SUCCESS)
            {
                ConfigApi.NotifyConfigChange(FeatureType.FEATURE_TYPE_NATURAL_COLOR);
            }

            // Logged on every path past the early return, failures included.
            Logger.LoggerInfo("Change mode" + mode);
            return ret;
        }
        #endregion
    }
}
