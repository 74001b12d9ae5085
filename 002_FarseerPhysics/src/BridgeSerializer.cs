/*
 * Converts BridgeSaveData to and from bytes with a protobuf-net type model. A version header is
 * written first, then the data, each with a 4-byte fixed length prefix. Reading takes the header
 * first. If its version is not in the allowed list, the whole buffer is handed to the savegame
 * updater; otherwise the data record is read next. Both methods log failures and return false
 * rather than throwing.
 */
using UnityEngine;
using ProtoBuf;
using ProtoBuf.Meta;
using System.Collections.Generic;

public class BridgeSerializer
{
    /// <summary>
    /// Only versions listed here are read directly; any other header version goes through the
    /// updater.
    /// </summary>
    public static List<BridgeSaveDataHeader.Version> allowedProfileVersions = new List<BridgeSaveDataHeader.Version>() {
                BridgeSaveDataHeader.Version.Version_3
                                                            };

    /// <summary>
    /// Stamped into every header written by SerializeBridge.
    /// </summary>
    private static BridgeSaveDataHeader.Version curver = BridgeSaveDataHeader.Version.Version_3;

    public static bool SerializeBridge(out byte[] bytes, BridgeSaveData bridgeData)
    {

        bytes = null;
        if (bridgeData == null)
        {
            Debug.LogError("Can not serialize null BridgeSaveData!");
            return false;
        }

        try
        {
            using (var memStream = new System.IO.MemoryStream())
            {
                // create header
                var header = new BridgeSaveDataHeader();
                header.version = curver;

                // serialize data
                TypeModel serializer = new BridgeConstructorSerializer();

                // The header must come before the data, because DeserializeBridge reads them in
                // that order.
                serializer.SerializeWithLengthPrefix(memStream, header, header.GetType(), PrefixStyle.Fixed32, 0);
                serializer.SerializeWithLengthPrefix(memStream, bridgeData, bridgeData.GetType(), PrefixStyle.Fixed32, 0);

                memStream.Close();

                // MemoryStream.ToArray still returns the buffer after Close.
                bytes = memStream.ToArray();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception during SerializeBridge: " + ex);
            return false;
        }

        // Reached only when serialization completed without an exception.
        return true;
    }

    public static bool DeserializeBridge(byte[] bytes, out BridgeSaveData bridgeData)
    {
        bridgeData = null;

        if (bytes == null || bytes.Length == 0)
        {
            Debug.LogError("Can not deserialize null or empty byte array!");
            return false;
        }

        try
        {
            using (var m = new System.IO.MemoryStream(bytes, false))
            {
                var serializer = new BridgeConstructorSerializer();

                //Get header
                var header = (BridgeSaveDataHeader)serializer.DeserializeWithLengthPrefix(m, null, typeof(BridgeSaveDataHeader), PrefixStyle.Fixed32, 0);

                //Check if the version is allowed
                if (!allowedProfileVersions.Contains(header.version))
                {
                    Debug.LogWarning("BridgeSaveData header version no longer allowed. Trying to update to new Version");
                    // Passes the original byte array, so the updater starts reading from the
                    // beginning rather than after the header.
                    BridgeSavegameUpdaterV1_2_V1_3.DeserializeBridge(bytes, out bridgeData);
                }else
                    bridgeData = (BridgeSaveData)serializer.DeserializeWithLengthPrefix(m, null, typeof(BridgeSaveData), PrefixStyle.Fixed32, 0);

            }

            
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception during DeserializeBridge: " + ex);
        }

        // Success depends only on whether data was produced, so an exception or an updater that
        // yields null both return false.
        return bridgeData != null;
    }
}
