using UnityEngine;
using UnityEngine.UI;

public class RuneIcon : MonoBehaviour
{
    public ExtendButton Button;
}
