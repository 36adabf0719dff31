// Stand-in for the GameSlyce friend-invite SDK: there is no Facebook here, so inviting is only logged.
using UnityEngine;

namespace GameSlyce
{
	public class InviteHandler
	{
		/// <summary>Created on first use, so no scene has to hold it.</summary>
		public static InviteHandler instance = new InviteHandler();

		public void StartInviting()
		{
			Debug.Log("GameSlyce: invite friends");
		}
	}
}
