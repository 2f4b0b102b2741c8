using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色模型資源的預先載入 (放在 Application 物件上)。載入過的角色保留，之後直接回呼。
/// </summary>
public class CharacterResourceManager : MonoBehaviour
{
	/// <summary>
	/// 載入完成回呼: (資源名稱, 角色 prefab 或 null, guid, param)
	/// </summary>
	public delegate void CharacterLoaded(string characterResourceName, GameObject characterResource, int guid, int param);

	private const string CHARACTER_RESOURCE_ROOT = "Assetbundles/Character/";

	private Dictionary<string, GameObject> m_LoadedCharacters = new Dictionary<string, GameObject>();

	/// <summary>
	/// 載入角色 (協程)，完成後呼叫 callback。先查資源庫，沒有則直接從 Resources 讀取。
	/// </summary>
	public IEnumerator PreLoadCharacter(string characterResourceName, CharacterLoaded callback, int guid, int param)
	{
		GameObject character = null;
		if (!m_LoadedCharacters.TryGetValue(characterResourceName, out character) || character == null)
		{
			// One frame, so the caller finishes its own setup before the callback runs.
			yield return null;

			character = CharacterGenerator.GetCharacter(characterResourceName);
			if (character == null)
			{
				character = Resources.Load(CHARACTER_RESOURCE_ROOT + characterResourceName) as GameObject;
			}

			if (character != null)
			{
				m_LoadedCharacters[characterResourceName] = character;
			}
		}

		if (callback != null)
		{
			callback(characterResourceName, character, guid, param);
		}
	}
}
