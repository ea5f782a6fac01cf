/*
 * Formats seconds, clamped at zero, as H:mm:ss through DateTime ticks.
 */
using System;
using UnityEngine;

public class DateTimeHelper : MonoBehaviour {
	public static string GetFormattedTime(int sec) {
		DateTime inTime = new DateTime(Math.Max(0L, sec) * 1000 * 1000 * 10);
		return String.Format("{0:H:mm:ss}", inTime);
	}
}
