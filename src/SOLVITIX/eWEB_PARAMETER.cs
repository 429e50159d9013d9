namespace SOLVITIX
{
    /// <summary>
    /// 플랫폼 타입
    /// </summary>
    public enum ePLATFORM_TYPE : byte
    {
        /// <summary>
        /// 기기
        /// </summary>
        device = 0,
        /// <summary>
        /// 구글
        /// </summary>
        google = 1,
        /// <summary>
        /// 애플
        /// </summary>
        apple = 2
    }


    /// <summary>
    /// 언어 타입
    /// </summary>
    public enum eLANGUAGE_TYPE : byte
    {
        /// <summary>
        /// Zero is kept as the unset value, so a default-initialised field never reads as a real
        /// language.
        /// </summary>
        none = 0,
        /// <summary>
        /// 한글
        /// </summary>
        ko = 1,
        /// <summary>
        /// 영어
        /// </summary>
        en = 2,
        /// <summary>
        /// 일본어
        /// </summary>
        ja = 3,
        /// <summary>
        /// 프랑스어
        /// </summary>
        fr = 4,
        /// <summary>
        /// 러시아어
        /// </summary>
        ru = 5,
        /// <summary>
        /// 포르투갈어
        /// </summary>
        pt = 6,
        /// <summary>
        /// 독일어
        /// </summary>
        de = 7,
        /// <summary>
        /// 스페인어
        /// </summary>
        es = 8,
        /// <summary>
        /// 태국어
        /// </summary>
        th = 9,
        /// <summary>
        /// 이탈리아어
        /// </summary>
        it = 10,
        /// <summary>
        /// 힌디어
        /// </summary>
        hi = 11,
        /// <summary>
        /// 베트남어
        /// </summary>
        vie = 12,
        /// <summary>
        /// 중국어 간체
        /// </summary>
        zh_chs = 13,
        /// <summary>
        /// 중국어 번체
        /// </summary>
        zh_cht = 14,

        /// <summary>
        /// max follows the last language and equals the count of values including none, so it can
        /// size per-language arrays; add new languages above it.
        /// </summary>
        max
    }
}
