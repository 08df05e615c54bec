/*
 * Lists negative numeric codes for connection, sending and response-handling failures.
 */
namespace Commander.Enumes
{
    public enum ErrorCodes
    {
        ConnectionError = -201,
        SendDataError = -202,
        ResponseIsNull = -203,
        ResponseCanNotBeParsed = -204,
        RecievedDataIsNotSucceedButErrorCodeNotProvidedToo = -205
    }
}
