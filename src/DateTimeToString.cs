/*
 * Draws an on-screen IMGUI button which, when clicked, submits four fixed scores to IvyCloud
 * leaderboards, each named by a Global rank name with 32 appended.
 */
using UnityEngine;

public class DateTimeToString : MonoBehaviour {

	void SendData(){
		IvyCloud.Instance.SubmitScore (Global.RANK_DATA_HIGHSCORE_NAME + 32, 11000, "[]", null);
		IvyCloud.Instance.SubmitScore (Global.RANK_DATA_FEWESTMOVES_NAME + 32, 135, "[]", null);
		IvyCloud.Instance.SubmitScore (Global.RANK_DATA_SHORTTIME_NAME + 32, 70, "[]", null);
		IvyCloud.Instance.SubmitScore (Global.RANK_DATA_FIRSTGAME_NAME + 32, 11000, "[]", null);
	}

	void OnGUI(){
		if (GUI.Button (new Rect (100, 100, 100, 100), "Auto_SendData")) {
			SendData();
		}


	}

}
