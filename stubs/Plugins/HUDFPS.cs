// Stand-in of the HUDFPS plug-in: an FPS display the scripts never call.
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
}
