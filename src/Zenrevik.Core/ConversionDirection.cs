/*
 * Names the two opposite directions in which a conversion can run.
 */
namespace Zenrevik.Core;

public enum ConversionDirection
{
    EdToKc,
    KcToEd,
}
