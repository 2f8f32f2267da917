/*
 * Encodes a texture to PNG or JPG bytes and writes them to a file on a background thread,
 * reporting the outcome through a promise. ExportImageFile normalises the path, creates the
 * directory and encodes on the calling thread. It then hands the bytes to
 * ExportImageInternalThreaded, whose thread runs ExportImageInternal to resolve or reject that
 * same promise.
 */
using System;
using System.IO;
using System.Threading;
using CardCreator.Models;
using CardCreator.Utils;
using RSG;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CardCreator.Services
{
    public class ImageSerializerProvider : IImageSerializerService
    {
        public IPromise ExportImage(string path, Texture2D image, FormatType outputFormat, int quality = 100)
        {
            return ExportImageFile(path, image, outputFormat, quality);
        }

        private IPromise ExportImageFile(string path, Texture2D image, FormatType outputFormat, int quality, bool isCopy = false)
        {
            Promise promise = new Promise();

            // Paths are normalised to the platform's separator before the directory is derived and
            // the file is written.
            path = path.Replace('/', Path.DirectorySeparatorChar);

            //Make sure directory exists.
            string directory = Path.GetDirectoryName(path);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            
            try
            {
                byte[] dataToWrite = null;
                switch (outputFormat)
                {
                    case FormatType.Png:
                        dataToWrite = image.EncodeToPNG();
                        break;
                    case FormatType.Jpg:
                        // Quality outside 0–100 is clamped, so a requested 150 encodes at 100.
                        dataToWrite = image.EncodeToJPG(Mathf.Clamp(quality, 0, 100));
                        break;
                }
                return ExportImageInternalThreaded(path, dataToWrite, promise);
            }
            catch (Exception e)
            {
                // Only encoding or thread start can fail here, because write errors go through the
                // promise. On a first failure the texture is cloned and the export is retried once
                // with isCopy set. The clone is destroyed after the retry returns, and by then its
                // bytes are already encoded.
                if (!isCopy)
                {
                    Texture2D imageClone = TextureUtils.GetClone(image);

                    IPromise copyPromise = ExportImageFile(path, imageClone, outputFormat, quality, true);

                    Object.Destroy(imageClone);

                    return copyPromise;
                }
                else
                {
                    // When the copy also fails, the promise is rejected and the exception is
                    // rethrown to the caller.
                    promise.Reject(e);
                    throw e;
                }
            }
        }

        private IPromise ExportImageInternal(string path, byte[] data, Promise promise)
        {
            FileStream fileStream = null;

            try
            {
                // Any existing file is deleted and then recreated, so the output holds only the
                // new bytes.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                using (fileStream = File.Open(path, FileMode.Create))
                {
                    fileStream.Write(data, 0, data.Length);
                }

                promise.Resolve();
            }
            catch (Exception e)
            {
                Debug.LogWarning("Cant write in file! " + path);

                promise.Reject(e);
            }
            finally
            {
                fileStream?.Close();
            }

            return promise;
        }

        private IPromise ExportImageInternalThreaded(string path, byte[] data, Promise promise)
        { 
            // The promise is resolved or rejected from this worker thread, so its handlers run
            // there rather than on the caller's thread.
            new Thread(() =>
            {
                lock (data)
                {
                    ExportImageInternal(path, data, promise);
                }
            }).Start();

            return promise;
        }
    }
}
