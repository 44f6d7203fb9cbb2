#pragma warning disable 1591

namespace IxvoTor.Droid {
    
    
    /// <summary>
    ///  Tous les IDs de ressource ont été regroupés ici.
    ///  </summary>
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
