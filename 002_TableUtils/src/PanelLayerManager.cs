public class PanelLayerManager : MonoBehaviourSingleton<PanelLayerManager> { }
