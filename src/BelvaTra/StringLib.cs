/*
 * Holds the user-facing text of the program as public static string fields, so views share one
 * message instead of repeating literals. The device list panel takes its no-server, no-printer and
 * web server captions from here. The fields are not readonly, so assigning one changes the text
 * for every later reader.
 */
namespace BelvaTra
{
    /// <summary>
    /// 시스템 출력 문자열 딕셔너리
    /// </summary>
    class StringLib
    {
        /// <summary>
        /// Shown in the server label when the server state is unknown, and also when the configured
        /// server address is empty.
        /// </summary>
        public static string NoServer = "서버 정보 없음";
        public static string NoPrinter = "접속된 프린터가 없습니다";
        public static string WebServer = "Web server";
        public static string Title = "BelvaTra";
        public static string RemovedPrinter = "서버에서 프린터가 삭제되었습니다";
        public static string OK = "확인";
        public static string Cancel = "취소";
        public static string Exit = "프로그램을 종료하시겠습니까?";
        public static string AddPrinter = "프린터를 추가하시겠습니까?";
        public static string FailedSetPrinterInfo = "프린터 정보를 읽지 못했습니다";
        public static string ConnFail = "서버에 연결할 수 없습니다";
        public static string ServerAddress = "서버 주소";
        public static string ServerPort = "서버 포트";
        public static string UpdateCycle = "상태 갱신 주기(초)";
        public static string Save = "저장";
        public static string ConnOK = "서버에 연결되었습니다";
        public static string InvalidUpdateCycle = "갱신 주기는 1 이상의 초 단위 숫자입니다";
        public static string Searching = "프린터 검색 중...";
        public static string PortName = "포트";
    }
}
