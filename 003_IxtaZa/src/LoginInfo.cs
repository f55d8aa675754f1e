/*
 * A mutable struct holding a user id and token; assignment copies both fields.
 */
namespace IxtaZa
{
    public struct LoginInfo
    {
        public int UserId;
        public string Token;
    }
}
