/*
 * Sends error-manager messages to the Unity console at a level matching their type, and writes
 * reports through the base class's file output.
 */
using UnityEngine;
using TALDELOR;

public class CGNGameErrorManager : CLHSErrorManager
{

    // Methods
    public CGNGameErrorManager()
    {
        return;
    }

    public override void ReportMessage()
    {
        // Reports always go to the file output.
        this.ReportMessageToFile();
        return;
    }

    protected override void _ShowMessage(CLHSErrorManager.EType type, string msg)
    {
        switch (type)
        {
            case CLHSErrorManager.EType.MSG_DEBUG:
            case CLHSErrorManager.EType.MSG_NORMAL:
                Debug.Log(msg);
                break;

            case CLHSErrorManager.EType.MSG_WARNING:
                Debug.LogWarning(msg);
                break;

            case CLHSErrorManager.EType.MSG_ERROR:
                Debug.LogError(msg);
                break;

            // Exceptions are logged at error level, like errors; any type not listed here produces
            // no output.
            case CLHSErrorManager.EType.MSG_EXCEPTION:
                Debug.LogError(msg);
                break;
        }
        return;
    }
}
