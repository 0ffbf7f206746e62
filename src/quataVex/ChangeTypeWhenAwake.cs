/*
 * On every enable, pushes its prefab and clips to the binocular; nothing is sent if no prefab is
 * set.
 */
using UnityEngine;

namespace quataVex;

public class ChangeTypeWhenAwake : MonoBehaviour
{
	public GameObject airstrikePrefab;

	public AudioClip[] airstrikeClips;

	public AirstrikeBinocular binocular;

	private void OnEnable()
	{
		if (binocular != null && airstrikePrefab != null)
		{
			binocular.SetAirstrikeType(airstrikePrefab, airstrikeClips);
		}
	}
}
