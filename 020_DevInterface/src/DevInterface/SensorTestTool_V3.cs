namespace DevInterface
{
    /// <summary>
    /// Sensor test for the V3 protocol ICs; it runs the common SensorTestTool steps.
    /// </summary>
    public class SensorTestTool_V3 : SensorTestTool
    {
        public SensorTestTool_V3(int inIndex)
            : base(inIndex)
        {
        }
    }
}
