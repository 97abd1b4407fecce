/*
 * Issues and reads HMAC-SHA256 signed tokens whose payload holds an integer KeyId, a string Code
 * and an expiry three minutes on, all signed with one secret, the setting JwtSecret. Encoder
 * builds a token and DecodeJson verifies it and returns the payload as JSON text. Decoder,
 * Decoderkey and Check all go through that same decode path. Decoder and Decoderkey fall back to
 * an empty string or null whenever parsing DecodeJson's output throws.
 */
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using JWT.Builder;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace CrossCountryApplet.Data.Models
{
    /// <summary>
    /// The instance methods only forward to the static Encoder and DecodeJson, so the class keeps no
    /// state beyond the shared secret.
    /// </summary>
    public class JwtHelper
    {
        //密钥, set at start from the setting JwtSecret
        public static string secret;
        /// <summary>
        /// Thin wrapper over Encoder.
        /// </summary>
        public string  CreateToken(int id, string code)
        {
            return Encoder(id, code);
        }

        /// <summary>
        /// 解码3
        /// </summary>
        public string Decoder(string token)
        {
            // DecodeJson runs outside the try, so a token it cannot decode raises the library's
            // exception instead of producing an empty string. Only failures of the parse below are
            // caught.
            string json = DecodeJson(token);
            try
            {
              TokenPayload payload = JSONhelper.ConvertToObject<TokenPayload>(json);
              return payload.Code;
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Follows the same path as Decoder but returns the whole parsed payload; null means the
        /// parse threw.
        /// </summary>
        public TokenPayload Decoderkey(string token)
        {
            string json = DecodeJson(token);
            try
            {
                return JSONhelper.ConvertToObject<TokenPayload>(json);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public static string Encoder(int id, string code)
        {
            // The keys KeyId and Code become the JSON property names that DecodeJson later returns;
            // exp makes the token expire after three minutes, as the text-message sign-in does.
            var payload = new Dictionary<string, object>
                {
                    { "KeyId", id},
                    { "Code", code},
                    { "exp", DateTimeOffset.UtcNow.AddMinutes(3).ToUnixTimeSeconds()}
                };
            var enAlgorithm = new HMACSHA256Algorithm();
            var enSerializer = new JsonNetSerializer();
            var enEncoder = new JwtBase64UrlEncoder();
            IJwtEncoder encoder = new JwtEncoder(enAlgorithm, enSerializer, enEncoder);

            return encoder.Encode(payload, secret);
        }


        /// <summary>
        /// A digest of text keyed with the secret, for a token to carry what its reader must not see.
        /// </summary>
        public static string Digest(string text)
        {
            return Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(text)));
        }

        public static string DecodeJson(string token)
        {
            try
            {
                var deSerializer = new JsonNetSerializer();
                var deProvider = new JWT.UtcDateTimeProvider();
                var deValidator = new JWT.JwtValidator(deSerializer, deProvider);
                var deEncoder = new JwtBase64UrlEncoder();
                IJwtDecoder decoder = new JwtDecoder(deSerializer, deValidator, deEncoder, new HMACSHA256Algorithm());

                // verify: true checks the signature against the same secret Encoder signs with, so
                // a token signed with any other key fails here.
                return decoder.Decode(token, secret, verify: true);
            }
            catch (TokenExpiredException)
            {
                // Expiry and bad-signature cases come back as plain sentences rather than JSON, so
                // a return value is not always a payload.
                return  "Token has expired";
            }
            catch (SignatureVerificationException)
            {
                return "Token has invalid signature";
            }
        }

        /// <summary>
        /// Returns true once a verified decode succeeds and false on expiry or signature failure.
        /// Other decode errors, such as a malformed token, reach the caller as exceptions.
        /// </summary>
        public static bool Check(string token)
        {
            try
            {
                var deSerializer = new JsonNetSerializer();
                var deProvider = new JWT.UtcDateTimeProvider();
                var deValidator = new JWT.JwtValidator(deSerializer, deProvider);
                var deEncoder = new JwtBase64UrlEncoder();
                IJwtDecoder decoder = new JwtDecoder(deSerializer, deValidator, deEncoder, new HMACSHA256Algorithm());

                decoder.Decode(token, secret, verify: true);
                return true;
            }
            catch (TokenExpiredException)
            {
                return false;
            }
            catch (SignatureVerificationException)
            {
                return false;
            }
        }
    }
}
