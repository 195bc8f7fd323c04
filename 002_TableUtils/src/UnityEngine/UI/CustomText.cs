namespace UnityEngine.UI { public class CustomText : Text { } }
