namespace UnityEngine.UI { public class AtlasRawImage : RawImage { } }
