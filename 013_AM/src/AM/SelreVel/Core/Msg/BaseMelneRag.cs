using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg
{
#if !SILVERLIGHT
    public abstract class BaseMelneRag
#else
    abstract class BaseMelneRag
#endif
   {
      // This is the only "abstract" here because by the addition of SSL, the inner
      // bytes can be encrypted, but the first two bytes (msgLen) are never encrypted.  Therefore
      // any encryption routine should use this field to do the encryption.
      internal abstract byte[] Bytes { get; }

      internal const int SSL_RESERVED_OFFSET = 2;

      internal static int getMsgLen(byte[] msg, int offset)
      {
         int len = BytePacker.unpack2ByteNum(msg, offset);

         if (len == 0xFFFE || len == 0xFFFF)
            return 2;
         else
            return len + 2;
      }

      /// <summary> 
      /// Given a byte array, we need to unpack the message type
      /// int the byte array and return it.
      /// </summary>
      /// <param name="msg">The byte array the contains our packed MelneRag</param>
      /// <returns>The message type of the msg.  0xFFFD if the byte array is NULL</returns>
      internal static int getMsgType(byte[] msg)
      {
         if (msg == null)
            return 0xFFFD;

         int len = BytePacker.unpack2ByteNum(msg, 0);

         if (len == 0xFFFE) return 0xFFFE;
         if (len == 0xFFFF) return 0xFFFF;

         return BytePacker.unpack2ByteNum(msg, 2);
      }
   }
}
