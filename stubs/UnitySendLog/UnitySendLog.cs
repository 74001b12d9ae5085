// Stand-in for the UnitySendLog log-sending tool (UnitySendLog): keeps the list of extra files to send and sends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace UnitySendLog
{
    public class UnitySendLog : MonoBehaviour
    {
        public class SendLogFile
        {
            public string path;

            public SendLogFile(string path)
            {
                this.path = path;
            }
        }

        private static UnitySendLog instance;

        public List<SendLogFile> additionalFilesToSend = new List<SendLogFile>();

        // The one in the scene, or a new one on its own object when there is none.
        public static UnitySendLog Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<UnitySendLog>();
                if (instance == null)
                    instance = new GameObject("UnitySendLog").AddComponent<UnitySendLog>();
                return instance;
            }
        }
    }
}
