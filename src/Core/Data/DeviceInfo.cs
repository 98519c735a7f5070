/*
 * Collects Unity SystemInfo hardware and platform values into a dictionary keyed by name and
 * derives short labels from them. GetInfo builds a fresh dictionary on every call. GetInfoAsString
 * flattens that dictionary into text, and GetBaseDevice reads only its device model.
 * GetRuntimePlatform reads Application.platform directly.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Core.Data
{
	public class DeviceInfo
	{
		public DeviceInfo ()
		{

		}

		/// <summary>
		/// Values keep their native types (strings, ints, bools), boxed as object, except
		/// graphicsMemorySize, which is stored already converted to a string. Each key is added
		/// once, so no duplicate can occur.
		/// </summary>
		public static Dictionary <string, object> GetInfo()
		{
			Dictionary <string, object> result = new Dictionary<string, object>();
			result.Add ("deviceModel", SystemInfo.deviceModel);
			result.Add ("deviceName", SystemInfo.deviceName);
			result.Add ("deviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
			result.Add ("graphicsDeviceID", SystemInfo.graphicsDeviceID);
			result.Add ("graphicsDeviceName", SystemInfo.graphicsDeviceName);
			result.Add ("graphicsDeviceVendor", SystemInfo.graphicsDeviceVendor);
			result.Add ("graphicsDeviceVendorID", SystemInfo.graphicsDeviceVendorID);
			result.Add ("graphicsDeviceVersion", SystemInfo.graphicsDeviceVersion);
			result.Add ("graphicsMemorySize", SystemInfo.graphicsMemorySize.ToString());
			result.Add ("graphicsPixelFillrate", SystemInfo.graphicsPixelFillrate);
			result.Add ("graphicsShaderLevel", SystemInfo.graphicsShaderLevel);
			result.Add ("operatingSystem", SystemInfo.operatingSystem);
			result.Add ("processorCount", SystemInfo.processorCount);
			result.Add ("processorType", SystemInfo.processorType);
			result.Add ("supportedRenderTargetCount", SystemInfo.supportedRenderTargetCount);
			result.Add ("supports3DTextures", SystemInfo.supports3DTextures);
			result.Add ("supportsAccelerometer", SystemInfo.supportsAccelerometer);
			result.Add ("supportsComputeShaders", SystemInfo.supportsComputeShaders);
			result.Add ("supportsGyroscope", SystemInfo.supportsGyroscope);
			result.Add ("supportsImageEffects", SystemInfo.supportsImageEffects);
			result.Add ("supportsInstancing", SystemInfo.supportsInstancing);
			result.Add ("supportsLocationService", SystemInfo.supportsLocationService);
			result.Add ("supportsRenderTextures", SystemInfo.supportsRenderTextures);
			result.Add ("supportsShadows", SystemInfo.supportsShadows);
			result.Add ("supportsVertexPrograms", SystemInfo.supportsVertexPrograms);
			result.Add ("supportsVibration", SystemInfo.supportsVibration);
			result.Add ("systemMemorySize", SystemInfo.systemMemorySize);

			return result;
		}

		public static string GetInfoAsString ()
		{
			string result = string.Empty;

			Dictionary <string, object> info = GetInfo ();
			int infoCount = info.Count;
			int index = 0;
			// Each entry becomes "key: value", and a newline follows every entry except the last;
			// index counts entries so the final one is recognised. Two entries give "a: 1\nb: 2"
			// with no trailing break.
			foreach (KeyValuePair <string, object> pair in info)
			{
				result = result + pair.Key + ": " + pair.Value.ToString();
				if (index + 1 < infoCount)
				{
					result += "\n";
				}
				index ++;
			}

			return result;
		}

		/// <summary>
		/// Maps the running platform to "android" or "ios", and to "other" for every remaining
		/// platform.
		/// </summary>
		public static string GetRuntimePlatform()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				return "android";
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return "ios";
			}

			return "other";
		}

		/// <summary>
		/// Reduces the device model to a base device label; a null or empty model leaves
		/// "&lt;unknown&gt;".
		/// </summary>
		public static string GetBaseDevice()
		{
			string result = "<unknown>";

			string model = GetInfo()["deviceModel"] as string;
			if ((model != null) && (model != string.Empty))
			{
				#region IOS
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					// The part after the last comma is dropped, so "iPhone7,2" becomes "iPhone7";
					// a model without a comma leaves "<unknown>".
					int pos = model.LastIndexOf(',');
					if (pos != -1)
					{
						result = model.Substring(0, pos);
					}
				}
				#endregion

				#region Android
				else if (Application.platform == RuntimePlatform.Android)
				{
					result = model;
					// The first space-separated word is dropped and the rest are rejoined with
					// single spaces, so "samsung SM-G900F" becomes "SM-G900F"; a one-word model is
					// returned whole.
					string[] parts = model.Split(' ');
					if (parts.Length >= 2)
					{
						result = string.Empty;
						for (int i = 1; i < parts.Length; i++)
						{
							result += parts[i];
							if (i + 1 < parts.Length)
							{
								result += " ";
							}
						}
					}
				}
				#endregion

				#region Other
				else if ((Application.platform == RuntimePlatform.OSXEditor)
				         || (Application.platform == RuntimePlatform.OSXDashboardPlayer)
				         || (Application.platform == RuntimePlatform.OSXWebPlayer)
				         || (Application.platform == RuntimePlatform.OSXPlayer))
				{
					// On every other platform the model text is ignored and a fixed label is
					// returned, with "PC" as the fallback.
					result = "Mac";
				}
				else if (Application.platform == RuntimePlatform.XBOX360)
				{
					result = "XBox 360";
				}
				else if (Application.platform == RuntimePlatform.PS3)
				{
					result = "PS3";
				}
				else if (Application.platform == RuntimePlatform.WiiPlayer)
				{
					result = "Wii";
				}
				else
				{
					result = "PC";
				}
				#endregion
			}

			return result;
		}
	}
}
