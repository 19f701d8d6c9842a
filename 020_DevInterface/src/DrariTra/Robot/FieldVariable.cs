namespace DrariTra.Robot
{
    /// <summary>Window messages the host form receives.</summary>
    public class FieldVariable
    {
        public static class Form_0_WM_ID
        {
            public const int WM_USER_ADD_TEST_ITEM = MyTool.Tool.WM_USER + 52;
        }
    }
}

namespace DevInterface
{
    /// <summary>Items the host form adds to its test list on WM_USER_ADD_TEST_ITEM.</summary>
    public class Mainform
    {
        public enum enum_ADD_TEST_ITEM
        {
            PANEL_Information
        }
    }
}
