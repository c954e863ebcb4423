// Stand-in for the ECPN push plugin (ECPNManager): no push service; the requests do nothing.
using UnityEngine;

public class ECPNManager : MonoBehaviour
{
	public static string s_UserID;

	public void RequestDeviceToken()
	{
	}

	public void RequestUnregisterDevice()
	{
	}
}
