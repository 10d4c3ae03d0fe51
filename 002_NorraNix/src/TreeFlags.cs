namespace NorraNix
{
  /// <summary>
  /// The tree a drag starts in or ends in.
  /// </summary>
  public enum TreeSourceFlags
  {
    None,
    Instruction,
    TestThread,
    Test,
    Script
  }

  /// <summary>
  /// What a tree item is, as TestFramework.Classify tells it.
  /// </summary>
  public enum TreeItemTypeFlags
  {
    None,
    Unknown,
    Folder,
    InstructionCategory,
    Instruction,
    Test,
    TestThread,
    TreeView,
    ScriptCmdInstance
  }

  /// <summary>
  /// Whose UIDs a database holds; it picks the EXUID location bits.
  /// </summary>
  public enum DatabaseLocation
  {
    Engine,
    Middleware,
    Game
  }
}
