/*
 * Contract for writing an Antenna to the given file path.
 */
using FenneMex.Models;

namespace FenneMex.Services.Files.STM;

internal interface ISTMSaveStrategy
{
   void Save(string filePath, Antenna antenna);
}
