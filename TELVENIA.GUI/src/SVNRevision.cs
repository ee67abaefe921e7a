namespace TELVENIA.GUI {
    /// <summary>
    /// The revision the program was built from: the revision part of the assembly version
    /// (the project file's Version), as no version control stamps it into the build.
    /// </summary>
    static class SVNRevision {
        public static readonly string Revision = typeof(SVNRevision).Assembly.GetName().Version.Revision.ToString();
    }
}
