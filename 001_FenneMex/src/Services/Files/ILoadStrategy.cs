/*
 * Contract for reading the file at a path into an Antenna.
 */
using FenneMex.Models;

namespace FenneMex.Services.Files;

public interface ILoadStrategy
{
   Antenna Load(string filePath);
}
