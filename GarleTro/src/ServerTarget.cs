/// <summary>
/// The game server NetworkManager talks to, chosen from BLU_GRAFFITI_SERVER.
/// </summary>
public enum ServerTarget { PRODUCTION, QA, SANDBOX, SANDBOXVARS, CUSTOMBELOW, DEV, STAGE, JUNIOR }
