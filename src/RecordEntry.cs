/// <summary>
/// Data holder for one score entry: local and world record flags, game mode, world rank, score,
/// name and uid. All are set in the constructor and publicly settable; SetWorldRank just assigns
/// worldRank.
/// </summary>
public class RecordEntry {

	public RecordEntry(bool isLocalRecord_, bool isWorldRecord_,
						string gameMode_, int worldRank_, int score_, string name_, string uid_){
		isLocalRecord 	= isLocalRecord_;
		isWorldRecord 	= isWorldRecord_;
		gameMode 		= gameMode_;
		worldRank		= worldRank_;
		score			= score_;
		name			= name_;
		uid 			= uid_;
	}

	public bool isLocalRecord  	{ get; set; }
	public bool isWorldRecord  	{ get; set; }
	public string gameMode 		{ get; set; }
	public int worldRank 		{ get; set; }
	public int score 			{ get; set; }
	public string name 			{ get; set; }
	public string uid 			{ get; set; }


	public void SetWorldRank (int newRank_) {
		worldRank = newRank_;
	}
}
