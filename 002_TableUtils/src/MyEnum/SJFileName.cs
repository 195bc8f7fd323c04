namespace MyEnum
{
    public static class SJFileName
    {
        public const string PieceInfo = "PieceInfo";
    }
}
