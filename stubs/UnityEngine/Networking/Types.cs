// Stand-in for Unity's UnityEngine.Networking.Types (UNet matchmaker/relay ids and the access token).
namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }

    public enum NodeID : ushort
    {
        Invalid = 0
    }

    public enum SourceID : ulong
    {
        Invalid = ulong.MaxValue
    }

    public class NetworkAccessToken
    {
        const int NETWORK_ACCESS_TOKEN_SIZE = 64;

        public byte[] array;

        public NetworkAccessToken()
        {
            array = new byte[NETWORK_ACCESS_TOKEN_SIZE];
        }

        public NetworkAccessToken(byte[] array)
        {
            this.array = array;
        }

        public NetworkAccessToken(string strArray)
        {
            try
            {
                array = System.Convert.FromBase64String(strArray);
            }
            catch (System.FormatException)
            {
                array = new byte[NETWORK_ACCESS_TOKEN_SIZE];
            }
        }

        public string GetByteString()
        {
            return System.Convert.ToBase64String(array);
        }

        public override string ToString()
        {
            return GetByteString();
        }
    }
}
