/*
 * Holds one HTTP reply: the body bytes given at construction, plus a status code and error text
 * that the request code sets through properties. The body can be read back raw, as UTF-8 text, or
 * written to a file. With no body, the text is null and nothing is written.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace AlroZa
{
    public class HTTPResponse
    {
        private int statusCode;
        private byte[] responseBytes;
        private string error;

        public HTTPResponse()
        {
        }

        public HTTPResponse(byte [] content)
        {
            // The array is kept by reference, so GetResponseBytes hands back this same array and
            // later changes to it show in the text and in the saved file.
            responseBytes = content;
        }

        /// <summary>
        /// 返回接收到的文本
        /// </summary>
        public string GetResponseText()
        {
            if (responseBytes == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(responseBytes);
        }

        /// <summary>
        /// 返回接收到的字节数据
        /// </summary>
        public byte[] GetResponseBytes()
        {
            return responseBytes;
        }

        /// <summary>
        /// 在StreamingAssets文件夹下创建文件以保存接收到的数据
        /// </summary>
        /// <param name="fileName">文件名</param>
        public void SaveResponseToFile(string fileName)
        {
            if (responseBytes == null)
            {
                return;
            }

            // The file goes under Application.dataPath plus /StreamingAssets, and FileMode.Create
            // replaces any existing file of that name.
            string savePath = Path.Combine(Application.dataPath + "/StreamingAssets", fileName);

            FileStream fileStream = new FileStream(savePath, FileMode.Create);
            BinaryWriter binaryWriter = new BinaryWriter(fileStream);
            binaryWriter.Write(responseBytes);

            binaryWriter.Flush();
            binaryWriter.Close();
            fileStream.Close();
        }

        #region 属性：返回属性的值

        public int StatusCode
        {
            get { return statusCode; }
            set { statusCode = value; }
        }

        public string Error
        {
            get { return error; }
            set { error = value; }
        }

        #endregion
    }
    
}
