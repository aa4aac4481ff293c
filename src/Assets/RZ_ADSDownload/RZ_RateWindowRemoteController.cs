/*
 * Starts the remote ads-config download as soon as this object awakes.
 */
using UnityEngine;

public class RZ_RateWindowRemoteController : MonoBehaviour
{
	void Awake()
	{
		RZ_RateLoader.Run("http://config.example/App/Android/WorldOfCarsLite/AdsShower.json");
	}
}
