namespace SelreVel.Studies
{
    /// <summary>
    /// First DataMember Order of each parameter class that numbers its members as DataOrder.X + n.
    /// An order ranks only the members of one class, so each study simply gets its own block.
    /// </summary>
    public static class DataOrder
    {
        public const int KeltnerChannels = 100;
        public const int MovingAverageEnvelope = 200;
        public const int RSquaredIndex = 300;
        public const int RelativeStrengthIndex = 400;
        public const int RelativeVolatilityIndex = 500;
        public const int StandardDeviation = 600;
        public const int StochasticMomentumIndex = 700;
    }
}
