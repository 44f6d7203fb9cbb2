using System.CodeDom.Compiler;
using Android.Runtime;

namespace IxvoTor.Droid
{
    public partial class Resource
    {
        public partial class Color
        {
            static Color()
            {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Color()
            {
            }
        }
    }
}
