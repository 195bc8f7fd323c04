namespace UnityEngine.UI { public class ExtendButton : Button { } }
