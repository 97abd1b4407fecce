/*
 * Issues and reads HMAC-SHA256 signed tokens whose payload holds an integer KeyId, a string Code
 * and an expiry three minutes on, all signed with one secret, the setting JwtSecret. Encoder
 * builds a token and Decoder2 verifies it and returns the payload as JSON text. Decoder,
 * Decoderkey and Check all go through that same decode path. Decoder and Decoderkey fall back to
 * an empty string or null whenever parsing Decoder2's output throws.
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
    /// The instance methods only forward to the static Encoder and Decoder2, so the class keeps no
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
            string TokenID = Encoder(id, code);
            return TokenID;
        }

        /// <summary>
        /// 解码3
        /// </summary>
        public string Decoder(string token)
        {
            // Decoder2 runs outside the try, so a token it cannot decode raises the library's
            // exception instead of producing an empty string. Only failures of the parse below are
            // caught.
            string token2 = Decoder2(token);
            try
            {
              P dyJson =  JSONhelper.ConvertToObject<P>(token2);
              return dyJson.Code;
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
        public P Decoderkey(string token)
        {
            string token2 = Decoder2(token);
            try
            {
                P dyJson = JSONhelper.ConvertToObject<P>(token2);
                return dyJson;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public static string Encoder(int id, string code)
        {
            // The keys KeyId and Code become the JSON property names that Decoder2 later returns;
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
            IJwtEncoder enencoder = new JwtEncoder(enAlgorithm, enSerializer, enEncoder);

            var token = enencoder.Encode(payload, secret);
            return token;
        }


        /// <summary>
        /// A digest of text keyed with the secret, for a token to carry what its reader must not see.
        /// </summary>
        public static string Digest(string text)
        {
            return Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(text)));
        }

        public static string Decoder2(string token)
        {
            try
            {
                var deSerializer = new JsonNetSerializer();
                var deProvider = new JWT.UtcDateTimeProvider();
                var deValidator = new JWT.JwtValidator(deSerializer, deProvider);
                var deEncoder = new JwtBase64UrlEncoder();
                IJwtDecoder dedecoder = new JwtDecoder(deSerializer, deValidator, deEncoder, new HMACSHA256Algorithm());

                // verify: true checks the signature against the same secret Encoder signs with, so
                // a token signed with any other key fails here.
                return dedecoder.Decode(token, secret, verify: true);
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
                IJwtDecoder dedecoder = new JwtDecoder(deSerializer, deValidator, deEncoder, new HMACSHA256Algorithm());

                var json = dedecoder.Decode(token, secret, verify: true);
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
