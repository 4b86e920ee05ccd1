/*
 * Hidden in singleplayer and free-for-all games; clicking flips the player between Red and Blue,
 * informs the server, respawns with kills reset and shows the new team.
 */
using UnityEngine;

public class ChangeTeamButton : MonoBehaviour {
	
	void Start() {
		if(NetworkManager.IsSingleplayer || NetworkManager.CurrentGameType == GameType.FFA) {
			gameObject.SetActive(false);
		}
	}
	
	void OnClick() {
		Team currentTeam = GameObject.Find("Network Manager").GetComponent<NetworkManager>().Team;
		Team newTeam;
		// Any team other than Red, including Unset, becomes Red.
		if(currentTeam == Team.Red) {
			newTeam = Team.Blue;
		} else {
			newTeam = Team.Red;
		}
		GameObject.Find("Network Manager").GetComponent<NetworkManager>().Team = newTeam;
		// Payload is the team number and a semicolon, e.g. Blue sends "2;".
		GameObject.Find("Network Manager").GetComponent<NetworkManager>().ResponseQueue.Enqueue(new Response(PacketID.ChangeTeam, string.Format("{0};", (int)newTeam)));
		GameObject.Find("Player").GetComponent<PlayerController>().Respawn();
		GameObject.Find("Player").GetComponent<PlayerController>().Kills = 0;
		UIManager.CloseAll();
		GameObject.Find("HUD Message").GetComponent<HUDMessage>().ShowMessage("You are now on the " + newTeam + " team");
	}
}
