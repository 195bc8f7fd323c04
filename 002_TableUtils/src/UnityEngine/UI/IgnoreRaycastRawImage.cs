namespace UnityEngine.UI
{
    public class IgnoreRaycastRawImage : RawImage
    {
        public override bool raycastTarget { get { return false; } set { } }
    }
}
