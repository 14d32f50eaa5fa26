namespace AM.SelreVel.Core.API.Util {
  /// <summary>
  /// Thrown by AspenFeed.feedNameFactory for an unknown feed name; holds only a message and an
  /// optional inner exception.
  /// </summary>
  public class ArgException : System.ApplicationException {
    //
    // Summary:
    //     This is the constructor that takes A (single String) key only
    public ArgException (string message) 
        : base(message) {}

    //
    // Summary:
    //     This is the constructor that takes A (String Message) and (Exception Inner)
    // 
    // Patam name="messaege" The Exception Message
    // Param name="inner" Inner Exception
    public ArgException (string message, System.Exception inner) 
        : base(message, inner) {}
  }
}
