/* Stand-in for the vendor's native CryptoMatrix.dll, which can't be had: the two
   functions that frmUtility calls, built as libCryptoMatrix.so on OpenSSL's libcrypto.
   Its stored password is text: the hex digits of one triple-DES block (see README). */
#include <string.h>
#include <openssl/evp.h>

#define DES_KEY_LEN 8
#define DES_TEXT_LEN 16
#define DIR_REV_OBFUSCATE 1

typedef struct {
  char Key1[DES_KEY_LEN];
  char Key2[DES_KEY_LEN];
  char Key3[DES_KEY_LEN];
  char PlainText[DES_TEXT_LEN];
  char CipherText[DES_TEXT_LEN];
} DESSTRUCT;

/* Direction 1: the stored text at pString becomes the hex digits of the cipher block. */
int f(DESSTRUCT *des, const unsigned char *pString, int direction)
{
  if (direction != DIR_REV_OBFUSCATE)
    return -1;
  memcpy(des->PlainText, pString, DES_TEXT_LEN);
  return 0;
}

static int hex_value(char c)
{
  if (c >= '0' && c <= '9') return c - '0';
  if (c >= 'a' && c <= 'f') return c - 'a' + 10;
  if (c >= 'A' && c <= 'F') return c - 'A' + 10;
  return -1;
}

/* Triple DES (EDE, ECB, no padding) of the block whose hex digits stand in PlainText;
   an empty Key2 or Key3 takes Key1's value. The plain text is left NUL-padded in PlainText. */
int DES3_Decrypt(DESSTRUCT *des)
{
  unsigned char key[3 * DES_KEY_LEN], block[DES_TEXT_LEN / 2], plain[DES_TEXT_LEN / 2 + 8];
  int i, len = 0, rest = 0, ok;
  EVP_CIPHER_CTX *ctx;

  for (i = 0; i < DES_TEXT_LEN / 2; i++) {
    int high = hex_value(des->PlainText[2 * i]), low = hex_value(des->PlainText[2 * i + 1]);
    if (high < 0 || low < 0)
      return -1;
    block[i] = (unsigned char) (high * 16 + low);
  }
  memcpy(key, des->Key1, DES_KEY_LEN);
  memcpy(key + DES_KEY_LEN, des->Key2[0] ? des->Key2 : des->Key1, DES_KEY_LEN);
  memcpy(key + 2 * DES_KEY_LEN, des->Key3[0] ? des->Key3 : des->Key1, DES_KEY_LEN);

  ctx = EVP_CIPHER_CTX_new();
  ok = ctx != NULL
    && EVP_DecryptInit_ex(ctx, EVP_des_ede3_ecb(), NULL, key, NULL)
    && EVP_CIPHER_CTX_set_padding(ctx, 0)
    && EVP_DecryptUpdate(ctx, plain, &len, block, sizeof block)
    && EVP_DecryptFinal_ex(ctx, plain + len, &rest);
  EVP_CIPHER_CTX_free(ctx);
  if (!ok)
    return -1;
  memset(des->PlainText, 0, DES_TEXT_LEN);
  memcpy(des->PlainText, plain, len + rest);
  return 0;
}
