// Module1 calls the native side's module-level functions and fields by their bare names (stubs/Native).
global using static NativeModule;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
