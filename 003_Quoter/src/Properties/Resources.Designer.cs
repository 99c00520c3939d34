namespace Quoter.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quoter.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string DefaultDatabase {
            get {
                return ResourceManager.GetString("DefaultDatabase", resourceCulture);
            }
        }

        internal static string OfflineDatabaseSQL {
            get {
                return ResourceManager.GetString("OfflineDatabaseSQL", resourceCulture);
            }
        }
        
        internal static string StandardTermsandConditions {
            get {
                return ResourceManager.GetString("StandardTermsandConditions", resourceCulture);
            }
        }
        
        internal static string Template1Name {
            get {
                return ResourceManager.GetString("Template1Name", resourceCulture);
            }
        }
        
        internal static string Template2Name {
            get {
                return ResourceManager.GetString("Template2Name", resourceCulture);
            }
        }
    }
}
