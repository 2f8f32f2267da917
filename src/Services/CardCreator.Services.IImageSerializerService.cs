/*
 * Service exporting a texture to a path in a chosen format, returning a promise; quality defaults
 * to 100.
 */
using CardCreator.Models;
using RSG;
using UnityEngine;

namespace CardCreator.Services
{
    public interface IImageSerializerService
    {
        IPromise ExportImage(string path, Texture2D image, FormatType outputFormat, int quality = 100);
    }
}
