/*
 * Plays sound effects through MasterAudio, choosing at random among clips that share a key. On
 * first use, once the MasterAudio instance exists, it groups that object's children by the first
 * two underscore-separated parts of their names. Later calls only look up the key and play one
 * clip from its group. An unknown key plays nothing.
 */
using System;
using System.Collections.Generic;
using DarkTonic;
using DarkTonic.MasterAudio;

public class GameSFXController
{
	private Dictionary<string, List<string>> _sfx = new Dictionary<string, List<string>>();
	private bool _loaded;
	private static SafeRandom _rnd = new SafeRandom();

	public GameSFXController()
	{
	}

	public void PlaySFX(string who, string what)
	{
		if (!_loaded && MasterAudio.Instance != null)
		{
			for (int i = 0; i < MasterAudio.Instance.transform.childCount; i++)
			{
				var obj = MasterAudio.Instance.transform.GetChild(i);
				string[] sounds = obj.name.Split('_');
				string key = string.Empty;
				// For a child named a_b_c the key is a_b; a name without underscores is its own
				// key.
				for (int j = 0; j < (sounds.Length > 2 ? 2 : sounds.Length); j++)
				{
					if (j > 0) key += "_";
					key += sounds[j];
				}

				if (_sfx.ContainsKey(key))
				{
					_sfx[key].Add(obj.name);
				}
				else
				{
					_sfx.Add(key, new List<string>() { obj.name });
				}
			}

			_loaded = true;
		}

		// Joining who and what with an underscore matches the two-part keys built above.
		string fxKey = who + "_" + what;
		if (_sfx.ContainsKey(fxKey))
		{
			List<string> lstSFX = _sfx[fxKey];
			MasterAudio.PlaySound(lstSFX[_rnd.Next(0, lstSFX.Count)]);
		}
	}

	public void PlaySFX(string name)
	{
		if (!_loaded && MasterAudio.Instance != null)
		{
			for (int i = 0; i < MasterAudio.Instance.transform.childCount; i++)
			{
				var obj = MasterAudio.Instance.transform.GetChild(i);
				string[] sounds = obj.name.Split('_');
				string key = string.Empty;
				for (int j = 0; j < (sounds.Length > 2 ? 2 : sounds.Length); j++)
				{
					if (j > 0) key += "_";
					key += sounds[j];
				}

				if (_sfx.ContainsKey(key))
				{
					_sfx[key].Add(obj.name);
				}
				else
				{
					_sfx.Add(key, new List<string>() { obj.name });
				}
			}

			_loaded = true;
		}

		DebugOutput.LogError(name);

		// The name is used as the key directly, so it must already be in the two-part form.
		if (_sfx.ContainsKey(name))
		{
			List<string> lstSFX = _sfx[name];
			MasterAudio.PlaySound(lstSFX[_rnd.Next(0, lstSFX.Count)]);
		}
	}
}
