// Stand-in for the AndroidFivePack plugin (ad SDK exit, carrier billing): no ads; billing answers unpaid.
using UnityEngine;

public class AndroidFivePack
{
	public static readonly AndroidFivePack Instance = new AndroidFivePack();

	public void Exit()
	{
		Debug.Log("AndroidFivePack: Exit");
	}

	/// <summary>
	/// Answers at once through SendMessage to the named object's method with "msg|code": code 0 is
	/// paid, anything else unpaid.
	/// </summary>
	public void DoBilling(int itemCode, string objectName, string methodName)
	{
		string result = "unpaid: no carrier billing here|1";
		GameObject receiver = GameObject.Find(objectName);
		if (receiver != null)
		{
			receiver.SendMessage(methodName, result);
		}
	}
}
