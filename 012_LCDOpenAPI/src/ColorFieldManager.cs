/*
 * Exposes static colour-field operations: checking support and menu visibility, reading the
 * current mode, switching modes and restoring the default. SetColorField wraps its work in
 * FunctionApi.Init and Fini, reads the current mode, and passes both the target and current modes
 * to ColorField.Instance().ColorFieldSwitch. ResetDefaultColorField takes the default mode from
 * FeatureManager and hands it to SetColorField. IsSupportField holds EyeProtection.LockObj.
 */
using LCDUtil;
using LCDUtil.Tools;
using System;
using CSharpAdapter = LCDUtil.CSharpAdapter;

namespace LCDOpenAPI
{
    public static class ColorFieldManager
    {
        public static bool IsSupportField(ColorFieldMode mode)
        {
            lock (EyeProtection.LockObj)
            {
                return ColorFieldUtil.IsSupportControlCenter(mode);
            }
        }

        public static ColorFieldMode GetCurrentColorField()
        {
            ColorFieldMode colorFieldDefault = CSharpAdapter.ConfigApi.GetColorFieldCurrentMode(ColorFieldMode.INVALID);
            return colorFieldDefault;
        }

        public static bool SetColorField(ColorFieldMode colorFieldMode)
        {
            try
            {
                CSharpAdapter.FunctionApi.Init();
                ColorFieldMode currentColorField = CSharpAdapter.ConfigApi.GetColorFieldCurrentMode(ColorFieldMode.INVALID);
                // Only a SUCCEED result maps to true; any other result gives false.
                return (ColorField.Instance().ColorFieldSwitch(colorFieldMode, currentColorField) == CSharpAdapter.ResultT.SUCCEED);
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.Message);
                return false;
            }
            finally
            {
                // Fini sits in finally so that it pairs with Init even when the switch throws.
                CSharpAdapter.FunctionApi.Fini();
            }
        }

        public static bool ResetDefaultColorField()
        {
            ColorFieldInfo colorFieldInfo = new ColorFieldInfo();
            FeatureManager.GetColorFieldInfo(ref colorFieldInfo);
            return SetColorField(colorFieldInfo.colorFieldDefaultMode);
        }

        public static bool IsMenuShow(ColorFieldMode colorFieldMode)
        {
            return ColorFieldUtil.IsMenuShow(colorFieldMode);
        }
    }
}
