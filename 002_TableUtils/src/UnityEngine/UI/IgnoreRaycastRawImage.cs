namespace UnityEngine.UI { public class IgnoreRaycastRawImage : RawImage { } }
