/*
 * Popup that asks the player how to handle a corrupted save. Each non-null task from the saves IO
 * service's corruption stream is stored, the description names the file through its localization
 * key, and the backup button is enabled only when a backup exists, with the backup's date shown.
 * Choosing backup or delete writes the decision into the task, completes its completion source,
 * drops the reference and hides. Contact only opens the configured support URL and leaves the task
 * pending.
 */
using Rendania.Model;
using Rendania.Model.SaveSupport;
using Rendania.View.Popups;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.SaveSupport
{
  public class SaveCorruptionPopup : Popup
  {
    [SerializeField] Button backupButton = default;
    [SerializeField] Button deleteButton = default;
    [SerializeField] Button contactButton = default;
    [SerializeField] TMP_Text descText = default;
    [SerializeField] TMP_Text backupDateText = default;

    /// <summary>
    /// Null between a decision and the next emission.
    /// </summary>
    SaveCorruptionTask task;

    protected override void Start()
    {
      StartButtons();
      PrepareForEvents();
    }

    private void StartButtons()
    {
      backupButton.AddCallback( PickBackup );
      deleteButton.AddCallback( Delete );
      contactButton.AddCallback( Contact );
    }

    private void PrepareForEvents()
    {
      MB.SavesIOService.CorruptionTask
          .Where( t => t != null )
          .Subscribe( Show )
          .AddTo( this );
    }

    private void Show( SaveCorruptionTask task )
    {
      this.task = task;
      SetUpTexts();
      SetUpBackupButton();

      AnimateShow();
    }

    private void SetUpBackupButton()
    {
      // A missing backup disables the button, so the Backup decision can only be picked when a
      // backup exists.
      backupButton.interactable = task.backupExist;
    }

    private void SetUpTexts()
    {
      // The file's display-name key is localized first and then inserted into the description.
      descText.text = GetText( "MenuUI_SaveCorruptionPopup_Desc", GetText( task.fileDisplayNameKey ) );
      backupDateText.text = GetBackupText();
    }

    private string GetBackupText()
    {
      if ( !task.backupExist )
        return GetText( "MenuUI_SaveCorruptionPopup_NoBackup" );

      // The pattern gives day, short month and 24-hour time with a literal colon, for example "05
      // Mar 14:07".
      return GetText( "MenuUI_SaveCorruptionPopup_LastBackup",
          MB.RichTextService.FormatDate( task.backupDate, "dd MMM HH':'mm" ) );
    }

    private void PickBackup()
    {
      SetResult( SaveCorruptionDecision.Backup );
    }

    private void Delete()
    {
      SetResult( SaveCorruptionDecision.Delete );
    }

    private void Contact()
    {
      Application.OpenURL( MB.Settings.savesSupportConfig.SupportUrl );
    }

    private void SetResult( SaveCorruptionDecision decision )
    {
      // The decision is written before completion, so the awaiting code can read it as soon as it
      // resumes.
      task.decision = decision;
      task.completionSource.TrySetResult();

      // The reference is dropped so that the next corruption emission starts from a fresh task.
      task = null;

      Hide();
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent( backupButton, out backupButton, "Content/Backup" );
      this.EnsureComponent( deleteButton, out deleteButton, "Content/Delete" );
      this.EnsureComponent( contactButton, out contactButton, "Content/Contact" );
      this.EnsureComponent( descText, out descText, "Content/Desc" );
      this.EnsureComponent( backupDateText, out backupDateText, "Content/Backup/DateText" );
    }
  }
}
