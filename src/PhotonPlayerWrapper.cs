/*
 * Holds a per-player record built from a Photon player's custom properties, plus lobby and match
 * fields that other code updates.
 */
using UnityEngine;

public class PhotonPlayerWrapper {
	public PhotonPlayer photonPlayer;
	public bool isReadyInLobby;
	public bool spawnedPlayerPrefab;
	public int gamePoints;
	public bool isGirl;
	public string name = string.Empty;
	public string color = "Green";
	public int ID;
	public int student_id;
	public int sprint_id;
	public bool didQuit;
	public string PrimaryColorId, IconId, PatternId, visorId;
	public bool captureTheFlagHasFlag = false;

	/// <summary>
	/// Reads each value once, by exact key, from player.CustomProperties; nothing here refreshes
	/// the fields if the properties later change. The key "VisorId" fills visorId, and is_girl,
	/// student_id and sprint_id are converted with System.Convert.
	/// </summary>
	public PhotonPlayerWrapper(PhotonPlayer player)
	{
		photonPlayer = player;
		isReadyInLobby = false;
		gamePoints = 0;

		name = player.CustomProperties["name"].ToString();
		color = player.CustomProperties["color"].ToString();
		isGirl = System.Convert.ToBoolean(player.CustomProperties["is_girl"]);
		ID = player.ID;

		student_id = System.Convert.ToInt32(player.CustomProperties ["student_id"]);
		sprint_id = System.Convert.ToInt32(player.CustomProperties ["sprint_id"]);
		didQuit = false;
		PrimaryColorId = player.CustomProperties ["PrimaryColorId"].ToString();
		IconId = player.CustomProperties ["IconId"].ToString();
		PatternId = player.CustomProperties ["PatternId"].ToString();
		visorId = player.CustomProperties ["VisorId"].ToString ();
	}
}
