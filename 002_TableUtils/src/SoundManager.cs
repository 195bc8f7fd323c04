public class SoundManager : MonoBehaviourSingleton<SoundManager> { }
