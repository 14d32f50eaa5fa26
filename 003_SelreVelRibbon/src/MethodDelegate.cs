namespace SelreVel.Ribbon {
    /// <summary>
    /// A method queued on the dispatcher with one argument.
    /// </summary>
    internal delegate object MethodDelegate( object arg );
}
