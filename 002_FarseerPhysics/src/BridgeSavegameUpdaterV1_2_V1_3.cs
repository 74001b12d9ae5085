/*
 * Converts a bridge saved in the v1.2 layout into the current BridgeSaveData. The bytes hold two
 * messages, each led by a fixed 32-bit length: a header, read only to move the stream past it,
 * then the v1.2 bridge data. Each of its links is copied into a new link record.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

/// <summary>
/// This class handles the updating save game data that was saved 
/// during v1.2 versions of the game. This does not support updating pre 1.2 data.
/// </summary>
public class BridgeSavegameUpdaterV1_2_V1_3
{
	/// <summary>
	/// Returns true when bridgeData was built. Null or empty input returns false at once, and a
	/// thrown exception is logged rather than rethrown.
	/// </summary>
	public static bool DeserializeBridge(byte[] bytes, out BridgeSaveData bridgeData)
	{
		bridgeData = null;

		if(bytes == null || bytes.Length == 0)
		{
			Debug.LogError("Can not deserialize null or empty byte array!");
			return false;
		}

		try 
		{
			using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(bytes, false))
			{
				TypeModel typeModel = new BridgeConstructorSerializer();
				typeModel.DeserializeWithLengthPrefix(memoryStream, null, typeof(BridgeSaveDataHeader), PrefixStyle.Fixed32, 0);

				BridgeSaveData_V1_2 bridgeSaveData = (BridgeSaveData_V1_2)typeModel.DeserializeWithLengthPrefix(memoryStream, null, typeof(BridgeSaveData_V1_2), PrefixStyle.Fixed32, 0);
				bridgeData = new BridgeSaveData();
				bridgeData.links = new List<BridgeLinkSaveData>();
				for (int i = 0; i < bridgeSaveData.links.Count; i++)
				{
					BridgeLinkSaveData_V1_2 linkToConvert = bridgeSaveData.links[i];
					// Only the link type, both end positions and the track flag are carried over
					// from each v1.2 link.
					bridgeData.links.Add(new BridgeLinkSaveData(linkToConvert.linkType,
														linkToConvert.posFrom,
														linkToConvert.posTo,
														linkToConvert.isTrack));
				}
			}
		}
		catch(System.Exception ex)
		{
			Debug.LogError("Exception during DeserializeBridge: " + ex);
		}

		return bridgeData != null;
	}
}
