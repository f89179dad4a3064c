/*
 * Login request and response shapes. Model validation rejects a missing name, a name over 256
 * characters, a missing password or a password over 32 characters. The response returns the token,
 * an encrypted copy, its lifetime in seconds and the user id.
 */
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.Models.TokenAuth
{
    public class AuthenticateModel
    {
        [Required]
        [StringLength(256)]
        public string UserNameOrEmailAddress { get; set; }

        [Required]
        [StringLength(32)]
        public string Password { get; set; }
    }

    public class AuthenticateResultModel
    {
        public string AccessToken { get; set; }

        public string EncryptedAccessToken { get; set; }

        public int ExpireInSeconds { get; set; }

        public long UserId { get; set; }
    }
}
