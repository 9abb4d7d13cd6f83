/*
 * Stands in for audio output: it tracks the names of the playing effects and the current BGM, and
 * logs each play, stop and pause.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Circle
{
	/// <summary>
	/// 効果音 (SE) と BGM を鳴らすマネージャー。GameController と一緒にシーンをまたいで残る
	/// この環境には音の出る装置がないので、鳴っている音を持ち、鳴らす・止めるたびにログに出す
	/// </summary>
	public class SoundManager : SingletonMonoBehaviour<SoundManager>
	{
		readonly List<string> playingSE = new List<string>();
		string currentBGM = "";

		/// <summary>
		/// This returns the live list itself, not a copy.
		/// </summary>
		public IList<string> PlayingSE { get { return playingSE; } }

		public void Play(string seName)
		{
			// The same effect can be added more than once, and Stop removes every copy.
			playingSE.Add(seName);
			Debug.Log("[sound] play " + seName);
		}

		public void Stop(string seName, int fadeMilliSec = 0)
		{
			if (playingSE.RemoveAll(name => name == seName) > 0)
				Debug.Log("[sound] stop " + seName);
		}

		public void StopAllSE(int fadeMilliSec)
		{
			playingSE.Clear();
			Debug.Log("[sound] stop all se");
		}

		public void PlayBGM(string bgmName, int fadeMilliSec = 0, bool isLoop = true)
		{
			currentBGM = bgmName;
			Debug.Log("[sound] bgm " + bgmName);
		}

		public string GetCurrentBGMName()
		{
			return currentBGM;
		}

		// 一時停止した BGM は PlayBGM で同じ名前を渡すと鳴り直す
		public void PauseCurrentBGM(int fadeMilliSec)
		{
			Debug.Log("[sound] pause bgm " + currentBGM);
		}

		public void StopCurrentBGM(int fadeMilliSec)
		{
			Debug.Log("[sound] stop bgm " + currentBGM);
			// After a stop, GetCurrentBGMName returns an empty string. A pause keeps the name.
			currentBGM = "";
		}
	}
}
