#pragma warning disable 1591

namespace IxvoTor.Droid {
    
    
    /// <summary>
    ///  Tous les IDs de ressource ont été regroupés ici.
    ///  </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {

        /// <summary>
        ///  Style
        ///  </summary>
        public partial class Style {
            static Style() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
