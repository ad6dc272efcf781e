namespace BelvaTra
{
    /// <summary>
    /// 시스템 출력 문자열 딕셔너리
    /// </summary>
    class StringLib
    {
        /// <summary>
        /// Shown when no server is known; the designer also reads these fields.
        /// </summary>
        public static string NoServer = "서버 정보 없음";
        public static string NoPrinter = "접속된 프린터가 없습니다";
        public static string WebServer = "Web server";
    }
}
