/*
 * Answers, for one protocol template, whether the current user may read, write, add, remove or
 * modify each of its properties, or run actions such as clone, confirm, delete and replicate. Most
 * answers pass a property name and a required Permission level to the template's own IsAccessible,
 * and record that pair before returning; the rest are constant true and never consult the
 * template. The internal Check methods read one answer and, when it is false, throw
 * UnauthorizedAccessToPropertyException naming the property recorded by that same evaluation.
 * Because of this, a Check method must evaluate its property right before it throws.
 */
using BioWes.DataLayer.Client.Access;
using log4net;

namespace BioWes.DataLayer.Client
{
  /// <summary>
  ///   This class holds the rights of the current user for the object in a convenient way.
  /// </summary>
  public class ProtocolTemplateUserRights
  {
    /// <summary>
    /// Template whose IsAccessible decides every answer that is not constant; it is set once by the
    /// constructor and never replaced here.
    /// </summary>
    private ProtocolTemplate _template;
    /// <summary>
    /// Name passed to the most recent IsAccessible call; ThrowLastPropertyAccessException reports
    /// it, so it must come from the evaluation that just failed.
    /// </summary>
    private string _lastPropertyName;
    /// <summary>
    /// Permission level passed together with the recorded name in that same call.
    /// </summary>
    private Permission _lastPermission;

    /// <summary>
    /// Reads of AmbientConditions ask Permission.L2 and writes ask L5 under the same name, so only
    /// the level differs between the two answers.
    /// </summary>
    public bool CanReadAmbientConditions {get { return IsAccessible("AmbientConditions", Permission.L2); }}
    public bool CanWriteAmbientConditions {get { return IsAccessible("AmbientConditions", Permission.L5); }}
    /// <summary>
    /// Constant answer: the template is not consulted and the recorded name keeps whatever an
    /// earlier call left.
    /// </summary>
    public bool CanReadAnnotation {get { return true; }}
    /// <summary>
    /// Annotation, Description, Keywords and Name are written at Permission.L4, while
    /// AmbientConditions, IsCompleted and ParentTemplate are written at L5.
    /// </summary>
    public bool CanWriteAnnotation {get { return IsAccessible("Annotation", Permission.L4); }}
    public bool CanReadArchivationAuthor {get { return IsAccessible("ArchivationAuthor", Permission.L2); }}
    public bool CanReadArchivationTime {get { return IsAccessible("ArchivationTime", Permission.L2); }}
    public bool CanReadConfirmationAuthor {get { return IsAccessible("ConfirmationAuthor", Permission.L2); }}
    public bool CanReadConfirmationTime {get { return IsAccessible("ConfirmationTime", Permission.L2); }}
    public bool CanReadCreateAuthor {get { return true; }}
    public bool CanReadCreationTime {get { return true; }}
    public bool CanReadDescription { get { return true; } }
    public bool CanWriteDescription { get { return IsAccessible("Description", Permission.L4); } }
    public bool CanReadGroup {get { return true; }}
    /// <summary>
    /// Group is the only property written at Permission.L8, the level also used for Clone(),
    /// Delete() and replication from local to superior.
    /// </summary>
    public bool CanWriteGroup {get { return IsAccessible("Group", Permission.L8); }}
    public bool CanReadIsCompleted {get { return true; }}
    public bool CanWriteIsCompleted {get { return IsAccessible("IsCompleted", Permission.L5); }}
    public bool CanReadIsPublic { get { return true; } }
    public bool CanReadIsReplicated { get { return true; } }
    public bool CanReadIsValid { get { return IsAccessible("IsValid", Permission.L2); } }
    public bool CanReadKeywords { get { return true; } }
    public bool CanWriteKeywords { get { return IsAccessible("Keywords", Permission.L4); } }
    public bool CanReadName { get { return true; } }
    public bool CanWriteName { get { return IsAccessible("Name", Permission.L4); } }
    public bool CanReadParentTemplate {get { return IsAccessible("ParentTemplate", Permission.L2); }}
    public bool CanWriteParentTemplate {get { return IsAccessible("ParentTemplate", Permission.L5); }}
    public bool CanReadUpdateAuthor {get { return IsAccessible("UpdateAuthor", Permission.L2); }}
    public bool CanReadUpdateTime {get { return true; }}
    /// <summary>
    /// Reading, adding, removing and modifying value templates all query the single name
    /// ValueTemplates; the three changes share L5, so they always give the same answer.
    /// </summary>
    public bool CanReadValueTemplates {get { return IsAccessible("ValueTemplates", Permission.L2); }}
    public bool CanAddValueTemplate {get { return IsAccessible("ValueTemplates", Permission.L5); }}
    public bool CanRemoveValueTemplate {get { return IsAccessible("ValueTemplates", Permission.L5); }}
    public bool CanModifyValueTemplate { get { return IsAccessible("ValueTemplates", Permission.L5); } }
    /// <summary>
    /// Files is read at L3; data files need L6 to add, remove or modify, while other files need L5,
    /// so the two kinds of file can get different answers.
    /// </summary>
    public bool CanReadFiles { get { return IsAccessible("Files", Permission.L3); } }
    public bool CanAddDataFile { get { return IsAccessible("Files", Permission.L6); } }
    public bool CanRemoveDataFile { get { return IsAccessible("Files", Permission.L6); } }
    public bool CanAddOtherFile { get { return IsAccessible("Files", Permission.L5); } }
    public bool CanRemoveOtherFile { get { return IsAccessible("Files", Permission.L5); } }
    public bool CanModifyDataFile { get { return IsAccessible("Files", Permission.L6); } }
    public bool CanModifyOtherFile { get { return IsAccessible("Files", Permission.L5); } }
    /// <summary>
    /// Actions are checked under names written with parentheses, such as Clone(); that exact string
    /// is what a failed CheckCanClone reports.
    /// </summary>
    public bool CanClone { get { return IsAccessible("Clone()", Permission.L8); } }

    /// <summary>
    /// Confirming needs L5 on both ConfirmationAuthor and ConfirmationTime, although each can be
    /// read at L2 on its own.
    /// </summary>
    public bool CanConfirm
    {
      get
      {
        // The && stops early: if ConfirmationAuthor is refused, ConfirmationTime is never queried
        // or recorded, so CheckCanConfirm reports ConfirmationAuthor; if only the second is
        // refused, it reports ConfirmationTime.
        return IsAccessible("ConfirmationAuthor", Permission.L5)
          && IsAccessible("ConfirmationTime", Permission.L5);
      }
    }

    public bool CanDelete {get { return IsAccessible("Delete()", Permission.L8); }}
    /// <summary>
    /// Both replication directions use the name Replicate() but ask different levels, L8 for local
    /// to superior and L6 for superior to local.
    /// </summary>
    public bool CanReplicateFromLocalToSuperior {get { return IsAccessible("Replicate()", Permission.L8); }}
    public bool CanReplicateFromSuperiorToLocal {get { return IsAccessible("Replicate()", Permission.L6); }}

    /// <summary>
    /// Internal, so only code in this assembly builds it, passing the template it describes; no
    /// null check is made, so a null template fails on the first answer that is not constant.
    /// </summary>
    internal ProtocolTemplateUserRights(ProtocolTemplate template)
    {
      _template = template;
    }

    /// <summary>
    /// Records the name and level before delegating, even when access turns out to be granted, so a
    /// following ThrowLastPropertyAccessException names the property whose check just ran.
    /// </summary>
    private bool IsAccessible(string propertyName, Permission requiredPermission)
    {
      _lastPropertyName = propertyName;
      _lastPermission = requiredPermission;
      return _template.IsAccessible(propertyName, requiredPermission);
    }

    /// <summary>
    /// Never returns normally; each Check method calls it as the failure branch right after
    /// evaluating its own answer.
    /// </summary>
    private void ThrowLastPropertyAccessException()
    {
      // Reports the template type and the recorded name; the required level is not part of the
      // exception.
      throw new UnauthorizedAccessToPropertyException(typeof(ProtocolTemplate), _lastPropertyName);
    }

    /// <summary>
    /// Each Check method reads its matching Can property just before the throw, which is what ties
    /// the reported name to the refused check.
    /// </summary>
    internal void CheckCanReadAmbientConditions()
    {
      if (!CanReadAmbientConditions)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanWriteAmbientConditions()
    {
      if (!CanWriteAmbientConditions)
      {
        ThrowLastPropertyAccessException();
      }
    }

    /// <summary>
    /// CanReadAnnotation is constant true, so this check cannot throw; the same holds for every
    /// check whose property returns true.
    /// </summary>
    internal void CheckCanReadAnnotation()
    {
      if (!CanReadAnnotation)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanWriteAnnotation()
    {
      if (!CanWriteAnnotation)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadArchivationAuthor()
    {
      if (!CanReadArchivationAuthor)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadArchivationTime()
    {
      if (!CanReadArchivationTime)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadConfirmationAuthor()
    {
      if (!CanReadConfirmationAuthor)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadConfirmationTime()
    {
      if (!CanReadConfirmationTime)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadCreateAuthor()
    {
      if (!CanReadCreateAuthor)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadCreationTime()
    {
      if (!CanReadCreationTime)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadDescription()
    {
      if (!CanReadDescription)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanWriteDescription()
    {
      if (!CanWriteDescription)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadGroup()
    {
      if (!CanReadGroup)
      {
        ThrowLastPropertyAccessException();
      }
    }

    /// <summary>
    /// A refusal here reports Group, the name that was checked at L8.
    /// </summary>
    internal void CheckCanWriteGroup()
    {
      if (!CanWriteGroup)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadIsCompleted()
    {
      if (!CanReadIsCompleted)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanWriteIsCompleted()
    {
      if (!CanWriteIsCompleted)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadIsPublic()
    {
      if (!CanReadIsPublic)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadIsReplicated()
    {
      if (!CanReadIsReplicated)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadIsValid()
    {
      if (!CanReadIsValid)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadKeywords()
    {
      if (!CanReadKeywords)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanWriteKeywords()
    {
      if (!CanWriteKeywords)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadName()
    {
      if (!CanReadName)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanWriteName()
    {
      if (!CanWriteName)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadParentTemplate()
    {
      if (!CanReadParentTemplate)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanWriteParentTemplate()
    {
      if (!CanWriteParentTemplate)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadUpdateAuthor()
    {
      if (!CanReadUpdateAuthor)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadUpdateTime()
    {
      if (!CanReadUpdateTime)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadValueTemplates()
    {
      if (!CanReadValueTemplates)
      {
        ThrowLastPropertyAccessException();
      }
    }

    /// <summary>
    /// The add, remove and modify value template checks succeed or fail together, since they ask
    /// the same name at the same level.
    /// </summary>
    internal void CheckCanAddValueTemplate()
    {
      if (!CanAddValueTemplate)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanRemoveValueTemplate()
    {
      if (!CanRemoveValueTemplate)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanModifyValueTemplate()
    {
      if (!CanModifyValueTemplate)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReadFiles()
    {
      if (!CanReadFiles)
      {
        ThrowLastPropertyAccessException();
      }
    }

    /// <summary>
    /// Data-file refusals report the name Files, the same name used for other-file and read
    /// refusals, so the message does not show which level was missing.
    /// </summary>
    internal void CheckCanAddDataFile()
    {
      if (!CanAddDataFile)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanRemoveDataFile()
    {
      if (!CanRemoveDataFile)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanAddOtherFile()
    {
      if (!CanAddOtherFile)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanRemoveOtherFile()
    {
      if (!CanRemoveOtherFile)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanModifyDataFile()
    {
      if (!CanModifyDataFile)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanModifyOtherFile()
    {
      if (!CanModifyOtherFile)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanClone()
    {
      if (!CanClone)
      {
        ThrowLastPropertyAccessException();
      }
    }

    /// <summary>
    /// On refusal, the reported name is whichever of ConfirmationAuthor or ConfirmationTime was the
    /// first to fail.
    /// </summary>
    internal void CheckCanConfirm()
    {
      if (!CanConfirm)
      {
        ThrowLastPropertyAccessException();
      }
    }

    /// <summary>
    /// A refusal reports Delete() as the property name.
    /// </summary>
    internal void CheckCanDelete()
    {
      if (!CanDelete)
      {
        ThrowLastPropertyAccessException();
      }
    }

    /// <summary>
    /// Both replication checks report Replicate() on refusal, even though they ask different
    /// levels.
    /// </summary>
    internal void CheckCanReplicateFromLocalToSuperior()
    {
      if (!CanReplicateFromLocalToSuperior)
      {
        ThrowLastPropertyAccessException();
      }
    }

    internal void CheckCanReplicateFromSuperiorToLocal()
    {
      if (!CanReplicateFromSuperiorToLocal)
      {
        ThrowLastPropertyAccessException();
      }
    }
  }
}
