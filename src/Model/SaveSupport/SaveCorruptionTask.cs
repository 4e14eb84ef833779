/*
 * Holds one corrupted save: its path, display name key, backup presence and date, the chosen
 * decision and a completion source.
 */
using Cysharp.Threading.Tasks;

namespace Rendania.Model.SaveSupport {

  public class SaveCorruptionTask {

    public string filePath;
    public bool backupExist;
    public System.DateTime backupDate;
    public string fileDisplayNameKey;
    public UniTaskCompletionSource completionSource;
    public SaveCorruptionDecision decision;

  }
}
