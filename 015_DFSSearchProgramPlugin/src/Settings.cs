/*
 * Holds configurable defaults: four program suffix strings and two source flags, both enabled.
 */
namespace DFSSearchProgramPlugin
{
    public class Settings
    {
        public string[] ProgramSuffixes { get; set; } = { "bat", "appref-ms", "exe", "lnk" };
        
        public bool EnableStartMenuSource { get; set; } = true;

        public bool EnableRegistrySource { get; set; } = true;
    }
}
