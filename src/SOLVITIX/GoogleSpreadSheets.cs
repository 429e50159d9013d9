/*
 * Fetches one sheet of a Google Sheets document as CSV text and either hands the text to a
 * callback or writes it to a file in persistentDataPath. Download starts the StartDownload
 * coroutine on this singleton and returns at once, so results arrive later through the callbacks.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Text;

namespace SOLVITIX {

	[ExecuteInEditMode]
	public class GoogleSpreadSheets : Singleton<GoogleSpreadSheets>
	{
		/// <summary>
		/// Writes the CSV as UTF-8 to persistentDataPath/_filename, replacing any existing file,
		/// and then calls _onResult. Errors go straight to _onError.
		/// </summary>
		public void DownloadFile(string _key, string _gid, string _filename, Action _onResult, Action<string> _onError)
		{
			Download(_key, _gid, (string _text) =>
			{
				string path = Application.persistentDataPath;
				File.WriteAllText(path + "/" + _filename, _text, Encoding.UTF8);

				if (_onResult != null)
				{
					_onResult();
				}
			}, _onError);
		}

		public void Download(string _key, string _gid, Action<string> _onResult, Action<string> _onError)
		{
			StartCoroutine(StartDownload(_key, _gid, _onResult, _onError));
		}

		IEnumerator StartDownload(string _key, string _gid, Action<string> _onResult, Action<string> _onError)
		{

			// _key is used both as the document path and as the id parameter, and _gid selects the
			// sheet tab. Exactly one callback fires, and only when it is non-null.
			using (UnityWebRequest www = UnityWebRequest.Get(
				string.Format("https://docs.google.com/spreadsheets/d/{0}/export?format=csv&id={1}&gid={2}", _key, _key, _gid)))
			{
				yield return www.Send();

				if (www != null)
				{
					if (string.IsNullOrEmpty(www.error))
					{
						if (_onResult != null)
						{
							_onResult(www.downloadHandler.text);
						}
					}
					else
					{
						if (_onError != null)
						{
							_onError(www.error);
						}
					}
				}
			}
		}
	}

}
