using UnityEngine;

public class Hero : MonoBehaviour
{
}
