/*
 * Shows the players at seats 1 and 2 with their location state and the distance between them.
 * Start fills names, UIDs and portraits for the seats that have a player. While the component is
 * enabled it listens for the "OnLocation" game message, which then sets the available or
 * unavailable indicators and shows either the distance or the unknown marker.
 */
using System;

using UnityEngine;

public class LocationUIContext
{
	public PlayerInfoData Player1 { get; set; }

	public PlayerInfoData Player2 { get; set; }
}

public class LocationUI : MonoBehaviour
{
	public GameObject _availableOfLocationIndicator1;

	public GameObject _availableOfLocationIndicator2;

	public GameObject _unavailableOfLocationIndicator1;

	public GameObject _unavailableOfLocationIndicator2;

	#region [----- User Info -----]

	public UITexture _portrait1;

	public UITexture _portrait2;

	public UILabel _name1;

	public UILabel _name2;

	public UILabel _uid1;

	public UILabel _uid2;

	#endregion

	public UILabel _distance;

	public GameObject _description;

	public GameObject _unknown;

	public GameObject _waitingIndicator;

	private void Start()
	{
		InitPlayer1();
		InitPlayer2();
	}

	private void OnEnable()
	{
		// The message is registered only while enabled and unregistered on disable, so a disabled
		// window gets no location updates.
		GameManager.RegisterGameMessage(this, "OnLocation", OnLocation);
	}

	private void OnDisable()
	{
		GameManager.UnregisterGameMessage(this);
	}

	private void OnLocation(GameMessage message)
	{		
		_waitingIndicator.SetActive(false);

		var one = GameManager.GameTable.Current.PlayerBaseData[1];
		// Longitude and latitude both at 0 count as no location for that player.
		var canLocationOne = one.Longitude != 0 || one.Latitude != 0;
		_availableOfLocationIndicator1.SetActive(canLocationOne);
		_unavailableOfLocationIndicator1.SetActive(!canLocationOne);

		var two = GameManager.GameTable.Current.PlayerBaseData[2];
		var canLocationTwo = two.Longitude != 0 || two.Latitude != 0;
		_availableOfLocationIndicator2.SetActive(canLocationTwo);
		_unavailableOfLocationIndicator2.SetActive(!canLocationTwo);

		_description.SetActive(true);

		// A distance is only computed when both players have a location. Otherwise the unknown
		// marker is shown instead.
		if(canLocationOne && canLocationTwo)
		{
			var distance = CalculateDistance(one.Latitude, one.Longitude, two.Latitude, two.Longitude);
			// The "#" format prints the metre value rounded, with no decimals.
			_distance.text = $"{distance:#}";
			_distance.gameObject.SetActive(true);
		}
		else
		{
			_unknown.SetActive(true);
		}		
	}

	private void InitPlayer1()
	{
		var one = GameManager.GameTable.Current.PlayerBaseData[1];
		// A UID of 0 means the seat is empty, so its name, UID and portrait stay unset.
		if (one.UID == 0)
		{
			return;
		}

		CacheFileManager.SetImage(one.AvatarUrl, _portrait1);
		_name1.text = one.NickName;
		_name1.gameObject.SetActive(true);
		_uid1.text = $"UID：{one.UID}";
		_uid1.gameObject.SetActive(true);
	}

	private void InitPlayer2()
	{
		var two = GameManager.GameTable.Current.PlayerBaseData[2];
		if (two.UID == 0)
		{
			return;
		}

		CacheFileManager.SetImage(two.AvatarUrl, _portrait2);
		_name2.text = two.NickName;
		_name2.gameObject.SetActive(true);
		_uid2.text = $"UID：{two.UID}";
		_uid2.gameObject.SetActive(true);
	}

	/// <param name="lat1">latitude of current location</param>
	/// <param name="lon1">longitude of current location</param>
	/// <param name="lat2">latitude of target</param>
	/// <param name="lon2">longitude of target</param>
	/// <returns>distance of meters</returns>
	private static double CalculateDistance(double lat1, double lon1, double lat2, double lon2)
	{
		double earthRadius = 6371000; //meters
		double lat_1 = lat1 * Mathf.Deg2Rad; 
		double lat_2 = lat2 * Mathf.Deg2Rad; 
		double dLat = (lat2 - lat1) * Mathf.Deg2Rad;
		double dLon = (lon2 - lon1) * Mathf.Deg2Rad;

		// This is the haversine formula. For two points one degree of latitude apart on the same
		// longitude, a is about 7.6e-5 and c is about 0.01745, giving roughly 111,195 metres.
		double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
				Math.Cos(lat_1) * Math.Cos(lat_2) *
				Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
		double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
		return earthRadius * c;
	}
}
