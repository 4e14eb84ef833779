/*
 * Event args carrying loaded save bytes; Data is set only by the constructor.
 */
namespace Microsoft.Xbox
{
    using System;

    public class GameSaveLoadedArgs : EventArgs
    {
        public byte[] Data { get; private set; }

        public GameSaveLoadedArgs(byte[] data)
        {
            Data = data;
        }
    }
}
