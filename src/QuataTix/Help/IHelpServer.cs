namespace QuataTix.Help
{
    /// <summary>
    /// Serves the help pages shipped with the program to the help window or the browser.
    /// </summary>
    public interface IHelpServer
    {
        /// <summary>
        /// The root address of the pages, ending in "/"; the pages of a culture are under
        /// Address + culture name + "/". Set by <see cref="Start"/>.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Starts serving; does nothing when already started.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops serving; does nothing when not started.
        /// </summary>
        void Stop();
    }
}
