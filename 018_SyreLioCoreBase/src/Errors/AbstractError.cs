namespace SyreLio.Core.Base.Errors
{
    /// <summary>
    /// The base class of errors manager
    /// </summary>
    public abstract class AbstractError
    {
        /// <summary>
        /// Only ID and Name are set; every text property and Stack start as null until a caller
        /// assigns them.
        /// </summary>
        protected AbstractError(int id, string name)
        {
            Name = name;

            ID = id;
        }

        #region Properties

        /// <summary>Gets or sets ID</summary>
        public int ID { get; set; }

        /// <summary>Gets or sets name</summary>
        public string Name { get; set; }

        public string Comment { get; set; }

        /// <summary>Gets or sets title</summary>
        public string Title { get; set; }

        /// <summary>Gets or sets message</summary>
        public string Message { get; set; }

        /// <summary>Gets or sets troubleshooting</summary>
        public string Troubleshooting { get; set; }

        /// <summary>Gets or sets stack</summary>
        public string[] Stack { get; set; }

        #endregion
    }
}
