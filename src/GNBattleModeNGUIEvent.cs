/*
 * Receives NGUI button, press and drag events on the battle screen and forwards each one to the
 * stage in CGNStageClient.s_Singleton, doing nothing when there is none. Handlers that act for the
 * player first check the stage's own keeper and pass that keeper's owner. Total-result handlers go
 * through the stage's owner to restart, quit or escape.
 */
using UnityEngine;

using TALDELOR;

public class GNBattleModeNGUIEvent : MonoBehaviour
{
    public GNBattleModeNGUIEvent()
    {
    }

    public void OnKickClick()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null || stage.m_MyKeeper == null)
        {
            return;
        }

        stage.KickStart(stage.m_MyKeeper.m_Owner);
    }

    /// <summary>
    /// The four item buttons map in order to one-time item ids from c_OneTimeItemBase to
    /// c_OneTimeItemBase + 3; OnItem3Click, for example, uses the base plus 2.
    /// </summary>
    public void OnItem1Click()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null || stage.m_MyKeeper == null)
        {
            return;
        }

        stage.m_Addon.ProcessCommand_UseOneTimeItem(stage.m_MyKeeper.m_Owner, CGNShopItem.c_OneTimeItemBase);
    }

    public void OnItem2Click()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null || stage.m_MyKeeper == null)
        {
            return;
        }

        stage.m_Addon.ProcessCommand_UseOneTimeItem(stage.m_MyKeeper.m_Owner, CGNShopItem.c_OneTimeItemBase + 1);
    }

    public void OnItem3Click()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null || stage.m_MyKeeper == null)
        {
            return;
        }

        stage.m_Addon.ProcessCommand_UseOneTimeItem(stage.m_MyKeeper.m_Owner, CGNShopItem.c_OneTimeItemBase + 2);
    }

    public void OnItem4Click()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null || stage.m_MyKeeper == null)
        {
            return;
        }

        stage.m_Addon.ProcessCommand_UseOneTimeItem(stage.m_MyKeeper.m_Owner, CGNShopItem.c_OneTimeItemBase + 3);
    }

    public void OnEmoticonClick()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null || stage.m_MyKeeper == null)
        {
            return;
        }

        // UIButton.current is the button NGUI is dispatching, which lets every emoticon button
        // share this handler.
        stage.EmoticonClicked(UIButton.current);
    }

    /// <summary>
    /// A press calls ScreenPushed and a release calls ScreenUped, each with the current touch's
    /// screen position. The position is read before the stage check.
    /// </summary>
    public void OnPress(bool down)
    {
        Vector2 inputPos = UICamera.currentTouch.pos;

        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null)
        {
            return;
        }

        if (down)
        {
            stage.ScreenPushed(inputPos);
        }
        else
        {
            stage.ScreenUped(inputPos);
        }
    }

    /// <summary>
    /// The stage is given the current touch position rather than the drag delta.
    /// </summary>
    public void OnDrag(Vector2 delta)
    {
        Vector2 inputPos = UICamera.currentTouch.pos;

        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null)
        {
            return;
        }

        stage.ScreenDragged(inputPos);
    }

    public void OnTotalResultRestart()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null)
        {
            return;
        }

        stage.m_Owner.RestartGame();
    }

    /// <summary>
    /// Disconnects first and then forces the return, so no quit dialog appears.
    /// </summary>
    public void OnTotalResultQuit()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null)
        {
            return;
        }

        CLHSNetworkPlayerManagerBase.Disconnect();
        stage.m_Owner.ReturnToCharView(true);
    }

    public void OnTotalResultRematch()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null)
        {
            return;
        }

        stage.SendRematch(stage.m_MyKeeper.m_Owner, 1);
    }

    public void OnRidiculeComplaintClick()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null)
        {
            return;
        }

        stage.SendRidiculeComplaint();
    }

	/// <summary>
	/// Clears the last connection infos, then takes the escape path, which returns to the character
	/// view only while the back button is visible.
	/// </summary>
	public void OnKickOffClick()
    {
        CGNStageClient stage = CGNStageClient.s_Singleton.m_Value;

        if (stage == null)
        {
            return;
        }

        CLHSNetworkPlayerManagerBase.ResetLastConnectedInfos();
        stage.m_Owner.ProcessEscape();
    }
	
    public void OnRidiculeSelctClick()
    {
    }
}
