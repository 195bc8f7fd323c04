using System;

// 서버 요청 실패: 서버의 ErrorCode(또는 NoResponse, HTTP 상태 코드)와 메시지.
public class HTTPNetworkException : Exception
{
    public readonly string Uri;
    public readonly string ErrorCode;

    public HTTPNetworkException(string uri, string errorCode, string message) : base(message)
    {
        Uri = uri;
        ErrorCode = errorCode;
    }

    public override string ToString()
    {
        return ErrorCode;
    }
}
