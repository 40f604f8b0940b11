namespace SSH_Test
{
    /// <summary>
    /// One entry of profile.json: the commands a task runs and how they reach the device.
    /// ProfileType picks the runner in TastList: "SSH", "SSH_Catalyst" or "RAC9".
    /// </summary>
    public class Profile
    {
        public string ProfileName { get; set; }
        public string ProfileType { get; set; }
        public string[] ProfileCommands { get; set; }
    }
}
