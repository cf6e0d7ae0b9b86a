/*
 * Fills a supplied Antenna from file lines already read, with the file path also passed in.
 */
using FenneMex.Models;

namespace FenneMex.Services.Files.STM;

internal interface ISTMLoadStrategy
{
   void Load(string[] fileContents, string filePath, Antenna antennaResult);
}
