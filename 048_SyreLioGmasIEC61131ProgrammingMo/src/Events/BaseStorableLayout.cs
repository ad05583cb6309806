namespace SyreLio.GmasIEC61131Programming.Model.Events
{
    /// <summary>
    /// Base storable layout.
    /// </summary>
    public class BaseStorableLayout : IStorableLayout
    {
        #region Private Members

        /// <summary>
        /// Storable layout key.
        /// </summary>
        private string key;

        /// <summary>
        /// Storable layout value.
        /// </summary>
        private string val;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="layoutKey">Layout key.</param>
        /// <param name="layoutVal">Layout value.</param>
        public BaseStorableLayout(string layoutKey, string layoutVal)
        {
            this.key = layoutKey;
            this.val = layoutVal;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="layout">Base layout.</param>
        public BaseStorableLayout(IStorableLayout layout)
        {
            // A null source leaves key and value null, which IsStorable treats as not storable.
            if (layout == null)
            {
                return;
            }

            this.key = layout.Key;
            this.val = layout.Value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Layout key.
        /// </summary>
        public virtual string Key
        {
            get { return this.key; }

            protected set { this.key = value; }
        }

        /// <summary>
        /// Layout value.
        /// </summary>
        public virtual string Value
        {
            get { return this.val; }

            protected set { this.val = value; }
        }

        /// <summary>
        /// Return a value indicating if current layout is storable.
        /// </summary>
        public virtual bool IsStorable
        {
            // Both key and value must be non-empty. An empty value means the entry is never
            // stored, not that it is stored as blank.
            get { return !string.IsNullOrEmpty(this.Key) && !string.IsNullOrEmpty(this.Value); }
        }

        #endregion
    }

    /// <summary>
    /// Not found storable layout.
    /// </summary>
    public class NotFoundLayout : BaseStorableLayout
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NotFoundLayout()
            : base(string.Empty, string.Empty)
        {
        }
    }
}
