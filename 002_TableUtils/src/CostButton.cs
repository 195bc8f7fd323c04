using UnityEngine.UI;
public class CostButton : ExtendButton { }
