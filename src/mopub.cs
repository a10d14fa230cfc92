/*
 * Exposes the MoPub SDK name with "+unity" removed, computed once and cached.
 */
using UnityEngine;
using System;

public class MoPub : MoPubAndroid {
	private static string _sdkName;
	public static string SdkName
	{
		get
		{
			if (_sdkName == null)
			{
				_sdkName = GetSdkName().Replace("+unity", string.Empty);
			}

			return _sdkName;
		}
	}
}
