namespace UnityEngine.UI
{
    public class AtlasRawImage : RawImage
    {
        [SerializeField] private Rect m_UVRect2 = new Rect(0f, 0f, 1f, 1f);

        public Rect uvRect2 { get { return m_UVRect2; } set { m_UVRect2 = value; } }
    }
}
