/// <summary>
/// Kinds of Facebook connect and share prompts.
/// </summary>
public enum ConnectPromptType {
	Blank,
	GlobalMigration,
	Naming
}
