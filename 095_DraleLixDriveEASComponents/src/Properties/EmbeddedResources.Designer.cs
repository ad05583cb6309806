namespace DraleLix.Drive.EASComponents.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class for the device restart tools shipped inside the library.
    /// </summary>
    internal class EmbeddedResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal EmbeddedResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DraleLix.Drive.EASComponents.Properties.EmbeddedResources", typeof(EmbeddedResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] devcon32 {
            get {
                object obj = ResourceManager.GetObject("devcon32", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] devcon64 {
            get {
                object obj = ResourceManager.GetObject("devcon64", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
