namespace Obrazo
{
    /// <summary>
    /// 첫 커밋이 쓰는 다른 이름 : 매치 시드로 초기화되는 공용 난수 (Chemi.Random) 로 넘긴다. 최대값 포함.
    /// </summary>
    public static class Random
    {
        public static int Range(int iMin, int iMax)
        {
            return Chemi.Random.Range(iMin, iMax);
        }

        public static float Range(float fMin, float fMax)
        {
            return Chemi.Random.Range(fMin, fMax);
        }
    }
}
