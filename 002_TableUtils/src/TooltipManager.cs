public class TooltipManager : MonoBehaviourSingleton<TooltipManager> { }
