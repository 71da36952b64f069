extern alias ByteScout;
extern alias Touchless;

global using Bytescout = ByteScout::Bytescout;
