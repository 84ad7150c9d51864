// Stand-in of the DyeCam tracking camera plug-in: the device on a COM port.
using UnityEngine;

public class DyeCam : MonoBehaviour
{
	public string port { get; private set; }

	public void SetComPort(string _port) {
		port = _port;
	}
}
