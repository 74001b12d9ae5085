/*
 * Turns a SerializedProfile into bytes and back. The layout is a header message with a Base128
 * varint length prefix, followed by the profile message, itself length-prefixed and compressed
 * with CLZF2. The header records the compressed size and its Adler-32 checksum. Deserialize reads
 * the header, accepts only versions listed in allowedProfileVersions and checks size and checksum;
 * only then does it decompress and parse the profile. Failures come back as a
 * DeSerializationStatus rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TordeRel;
using UnityEngine;

public class ProfileSerializer : InitializationBehaviour
{
   
    public enum DeSerializationStatus
    {
        Exception,
        StreamNotAvailable,
        HeaderMismatch,
        Success,
        FileCorrupt,
        ChecksumMismatch

    }
    
    /// <summary>
    /// Header versions that Deserialize accepts; any other version returns HeaderMismatch.
    /// </summary>
    public static List<SerializedProfileHeader.Version> allowedProfileVersions = new List<SerializedProfileHeader.Version>()
    {
        SerializedProfileHeader.Version.V4, 
    };
    
    public static DeSerializationStatus Serialize(SerializedProfile profile, out byte[] bytes)
    {
        bytes = null;

        if(profile == null)
        {
            Debug.LogError("Can not save NULL profile to memory");
            return DeSerializationStatus.Exception;
        }
        
        try
        {
           
            using (MemoryStream memoryStream = new MemoryStream())
            {
                ProtoBuf.Meta.TypeModel typeModel = new BridgeConstructorSerializer();
                SerializedProfileHeader serializedHeader = new SerializedProfileHeader();
                
                // The profile gets its own length prefix, which Deserialize later reads with
                // DeserializeWithLengthPrefix on the decompressed bytes.
                MemoryStream profileMemoryStream = new MemoryStream();
                typeModel.SerializeWithLengthPrefix(profileMemoryStream, profile, profile.GetType(), ProtoBuf.PrefixStyle.Base128, 0);
                
                byte[] compressedBytes = CLZF2.Compress( profileMemoryStream.ToArray() );
                profileMemoryStream = new MemoryStream(compressedBytes);

                // The checksum covers the compressed bytes, the same bytes Deserialize checks
                // before decompressing, so damage is found without running the decompressor.
                int checkSum = (int)TordeRel.Math.Adler32.ComputeChecksum(compressedBytes);
                
                serializedHeader.dataByteCount = compressedBytes.Length;
                serializedHeader.dataCheckSum = checkSum;

                typeModel.SerializeWithLengthPrefix(memoryStream, serializedHeader, serializedHeader.GetType(), ProtoBuf.PrefixStyle.Base128, 0);
                // The compressed data follows the header directly with no prefix of its own, so
                // its length comes only from dataByteCount.
                profileMemoryStream.WriteTo(memoryStream);

                bytes = memoryStream.ToArray();
                memoryStream.Close();
                profileMemoryStream.Close();
                return DeSerializationStatus.Success;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception during SerializeProfile: " + e.Message);
            return DeSerializationStatus.Exception;
        }
    }

    /// <summary>
    /// Exceptions, including the one from new MemoryStream(null) when bytes is null, return
    /// Exception with profile left null.
    /// </summary>
    public static DeSerializationStatus Deserialize(byte[] bytes, out SerializedProfile profile)
    {
        profile = null;
        MemoryStream stream = null;
        try
        {
            using(stream = new MemoryStream(bytes))
            {
                if(stream == null)
                {
                    Debug.LogError("Can not create memory stream for profile");
                    return DeSerializationStatus.StreamNotAvailable;
                }
                
                ProtoBuf.Meta.TypeModel typeModel = new BridgeConstructorSerializer();
                SerializedProfileHeader serializedProfileHeader = (SerializedProfileHeader)typeModel.DeserializeWithLengthPrefix(stream, null, typeof (SerializedProfileHeader), ProtoBuf.PrefixStyle.Base128, 0);
                if (ProfileSerializer.allowedProfileVersions.Contains(serializedProfileHeader.version))
                {
                    // Size must be 1 to 104,857,600 bytes (100 MiB); for example, 0 or 104,857,601
                    // returns FileCorrupt before any buffer is allocated.
                    if(serializedProfileHeader.dataByteCount <= 0 || serializedProfileHeader.dataByteCount > (100 * 1024 * 1024))
                    {
                        return DeSerializationStatus.FileCorrupt;
                    }
                    
                    byte[] bytes2 = new byte[serializedProfileHeader.dataByteCount];
                    
                    // A short read means a truncated file and returns FileCorrupt; for example,
                    // the header says 500 bytes but only 480 remain after it.
                    if (stream.Read(bytes2, 0, serializedProfileHeader.dataByteCount) != serializedProfileHeader.dataByteCount)
                    {
                        return DeSerializationStatus.FileCorrupt;
                    }

                    int checksum = (int) TordeRel.Math.Adler32.ComputeChecksum(bytes2);
                    if(checksum != serializedProfileHeader.dataCheckSum)
                    {
                        return DeSerializationStatus.ChecksumMismatch;
                    }
                    
                    MemoryStream memoryStream = new MemoryStream(CLZF2.Decompress(bytes2));
                    // The decompressed bytes are parsed with the same Base128 prefix style that
                    // Serialize used for the profile.
                    profile = (SerializedProfile)typeModel.DeserializeWithLengthPrefix(memoryStream, null, typeof (SerializedProfile), ProtoBuf.PrefixStyle.Base128, 0);
                    memoryStream.Close();
                    return DeSerializationStatus.Success;
                }
                Debug.Log("Profile Header Version is no longer allowed! - " + serializedProfileHeader.version);
            }
            // Reached only when the header version is not in allowedProfileVersions.
            return DeSerializationStatus.HeaderMismatch;
        }
        catch (Exception c)
        {
            Debug.LogError("Exception during Deserialize Profile: " + c.Message);
            return DeSerializationStatus.Exception;
        }
        finally
        {
            if(stream != null)
            {
                stream.Close();
            }
        }
    }

}
