/*
 * Owns the game's popup dialogs through the static popup instance. Short notices are shown for a
 * given time and then hidden, while the good, awesome and perfect calls only play a sound during
 * play. Mission and other dialogs drop in and out through Animator flags, with a shared blur
 * backdrop turned on and off around them. The instruction overlay places a character, one numbered
 * page and a pointer arrow, and HideInstruction undoes all of it.
 */
using UnityEngine;
using System.Collections;
using cookiestar;
using cookiestar.models;

public class PopupController : MonoBehaviour
{
    public static PopupController popup;
    public static readonly float dropInDuration = 0.4f;
    public static readonly float dropOutDuration = 0.4f;
    public GameObject magicTimeDialog;
    public GameObject completeTargetDialog;
    public GameObject missionDialog;
    public GameObject instructionDialog;
    public GameObject blurObject;
    public GameObject arrow;




    /// <summary>
    /// Both branches make the newest instance the static popup, so a later Awake replaces an
    /// earlier one.
    /// </summary>
    void Awake()
    {

        if (popup == null)
            popup = this;

        else if (popup != this)
            popup = this;
    }
    /// <summary>
    /// Shows the dialog for t seconds and then hides it; a null dialog does nothing.
    /// </summary>
    IEnumerator PopupNotify(GameObject dialog, float t)
    {
        if (dialog != null)
        {
            dialog.SetActive(true);
            yield return new WaitForSeconds(t);
            dialog.SetActive(false);
        }
        yield return null;
    }

    /// <summary>
    /// Plays only the sound, and only while GamePlayController.isPlay is set; no dialog is shown.
    /// </summary>
    public void PopupGoodDlg(float t)
    {
        if (GamePlayController.isPlay)
        {
            SoundController.sound.NotifyGood();
            
        }

    }
    public void PopupAwesomeDlg(float t)
    {
        if (GamePlayController.isPlay)
        {          
            SoundController.sound.NotifyAwesome();
            
        }
    }

    public void PopupPerfectDlg(float t)
    {
        if (GamePlayController.isPlay)
        {
            SoundController.sound.NotifyPerfect();
            
        }
    }


    public void PopupMagicTimeDlg(float t)
    {
        SoundController.sound.NotifyMagicTime();
        StartCoroutine(PopupNotify(magicTimeDialog, t));

    }
    public void PopupCompleteTargetDlg(float t)
    {
        SoundController.sound.NotifyCompleteTargetVoice();
        SoundController.sound.NotifyCompleteTarget();
        StartCoroutine(PopupNotify(completeTargetDialog, t));
    }

    /// <summary>
    /// DropInDialog just sets the animator flag and yields one frame, so InitMissionUI runs as the
    /// drop-in animation starts. The dialog then stays for standByDuration and drops out over
    /// dropOutDuration.
    /// </summary>
    public IEnumerator PopupMissionDlg(float dropInDuration, float standByDuration, float dropOutDuration)
    {
        yield return StartCoroutine(DropInDialog(missionDialog, dropInDuration));
        MissionUI.missionUI.InitMissionUI();
        yield return new WaitForSeconds(standByDuration);
        yield return StartCoroutine(DropOutDialog(missionDialog, dropOutDuration));
        yield return null;
    }

    /// <summary>
    /// Leaves the animator enabled with isDropIn set; DropOutDialog is what disables it again.
    /// </summary>
    public IEnumerator DropInDialog(GameObject dialog, float dropInDuration)
    {
        dialog.SetActive(true);
        blurObject.SetActive(true);

        Animator anim = dialog.GetComponent<Animator>();
        if (anim != null)
        {
            anim.enabled = true;            
            anim.SetBool("isDropIn", true);
        }
			
        yield return null;
    }

    public IEnumerator DropOutDialog(GameObject dialog, float dropOutDuration,bool keepBlur=false)
    {
        dialog.SetActive(true);
        Animator anim = dialog.GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetBool("isDropOut", true);
        }

        // Waits for the drop-out animation, then disables the animator and hides the dialog.
        yield return new WaitForSeconds(dropOutDuration);
        if (anim != null)
        {
            anim.enabled = false;
        }

        dialog.SetActive(false);
        // The blur is hidden unless keepBlur is set or SupportController.support.instructing is
        // true. If reading that flag throws, the error is logged and the blur is hidden anyway.
        if (!keepBlur)
        {
            try
            {
                if (!SupportController.support.instructing)
                {
                    blurObject.SetActive(false);
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                blurObject.SetActive(false);
            }
        }
        else
        {
            blurObject.SetActive(true);
        }

        yield return null;
    }
    /// <summary>
    /// Child 0 of the dialog is the character and child 1 holds the pages, of which only page index
    /// is switched on. The arrow uses a world position, while the dialog and character use local
    /// positions.
    /// </summary>
    public void PopupInstruction(Vector3 dialogPosition,Vector3 peoplePosition, Vector3 arrowPosition, int  index,bool hasBlur=true)
    {
        
        
        if (hasBlur)
        {
            blurObject.SetActive(true);
        }
		instructionDialog.transform.localPosition = dialogPosition;
        instructionDialog.transform.GetChild(0).localPosition = peoplePosition;
        instructionDialog.transform.GetChild(1).GetChild(index).gameObject.SetActive(true);

        instructionDialog.SetActive(true);

        arrow.transform.position = arrowPosition;
        arrow.SetActive(true);

        
    }
    /// <summary>
    /// Turns off every page under child 1 so the next PopupInstruction shows only its own page; an
    /// error there is logged and the rest still hides.
    /// </summary>
    public void HideInstruction()
    {
        try
        {
            for (int i = 0; i < instructionDialog.transform.GetChild(1).childCount; i++)
            {
                instructionDialog.transform.GetChild(1).GetChild(i).gameObject.SetActive(false);
            }
            
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
        instructionDialog.SetActive(false);
        arrow.SetActive(false);
        blurObject.SetActive(false);
    }
}
