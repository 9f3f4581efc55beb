/*
 * Wraps a MicrophoneStruct built from x, y, z grid coordinates, together with a DevRecordings
 * array.
 */
using System.Linq;

namespace EldaVan.FDTD
{
    internal class Microphone
    {
        private MicrophoneStruct _innerMicrophoneStruct;
        internal float[] DevRecordings;

        public Microphone(int x, int y, int z)
        {
            InnerMicrophoneStruct = new MicrophoneStruct(x,y,z);
        }

        public MicrophoneStruct InnerMicrophoneStruct
        {
            get { return _innerMicrophoneStruct; }
            private set { _innerMicrophoneStruct = value; }
        }

        /// <summary>
        /// Returns the inner structs in the same order as datas.
        /// </summary>
        public static MicrophoneStruct[] ProduceInnerMicrophonesArray(Microphone[] datas)
        {
            return datas.Select(microphoneData => microphoneData.InnerMicrophoneStruct).ToArray();
        }
    }
}
