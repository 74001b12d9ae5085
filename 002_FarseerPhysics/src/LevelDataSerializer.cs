/*
 * Converts a SerializedLevelData to a byte array and back using a BridgeConstructorSerializer
 * model with a Fixed32 length prefix. Serialize also returns a FastHash of the produced bytes.
 * Neither method lets an exception escape: each logs the error and returns false.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using TordeRel;
using TordeRel.Math;
using UnityEngine;
using System.IO;
using System;
public class LevelDataSerializer : InitializationBehaviour
{
    public static bool Serialize(SerializedLevelData levelData, out byte[] bytes, out int hash)
    {
        // The out values are set before any early return, so on failure callers get null bytes and
        // a hash of -1.
        bytes = null;
        hash = -1;
        if(levelData == null)
        {
            Debug.LogError("Can not save NULL levelData to memory");
            return false;
        }
        try
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BridgeConstructorSerializer model = new BridgeConstructorSerializer();

                // The Fixed32 prefix style and field number 0 must match the arguments used in
                // Deserialize, or reading the data back will fail.
                model.SerializeWithLengthPrefix(stream, levelData, levelData.GetType(), PrefixStyle.Fixed32, 0);

                // ToArray still works on a closed MemoryStream, so closing first does not lose the
                // written bytes.
                stream.Close();

                bytes = stream.ToArray();
                // The hash covers the exact serialized bytes, so it matches calculatedLevelHash in
                // LevelTargetInfo when both are computed on the same bytes.
                hash = FastHash.ComputeHash(bytes);
                return true;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception during SerializedLevelData: " + ex.Message);
        }
        return false;
    }
    public static bool Deserialize(byte[] bytes, out SerializedLevelData levelData)
    {
        levelData = null;
        try
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                if(stream == null)
                {
                    Debug.LogError("Can not create memory stream for levelData");
                    return false;
                }
                BridgeConstructorSerializer model = new BridgeConstructorSerializer();

                // Passing null as the existing instance makes the model build a new
                // SerializedLevelData from the stream.
                levelData = (SerializedLevelData)model.DeserializeWithLengthPrefix(stream, null, typeof(SerializedLevelData), PrefixStyle.Fixed32, 0);
                stream.Close();

                // A stream that yields no object counts as failure even though no exception was
                // thrown.
                return levelData != null;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception during Deserialize levelData: " + ex.Message);
        }
        return false;
    }
}
