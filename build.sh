#!/bin/sh
# Builds the stand-ins of stubs/, the program and the tests, then runs the tests under Mono
# and Xvfb, with every broadcast kept on loopback.
set -e
cd "$(dirname "$0")"
mkdir -p stubs/out
gcc -shared -fPIC -O2 -Wall -o stubs/out/libbxlport.so stubs/bxlport.c -lpthread
g++ -shared -fPIC -O2 -Wall -std=c++17 -I/usr/include/botan-2 -o stubs/out/libCYROVIACrypto.so stubs/cyroviacrypto.cpp -lbotan-2
dotnet build stubs/PrinterStandIn/PrinterStandIn.csproj -nologo -v q
dotnet build stubs/ServerStandIn/ServerStandIn.csproj -nologo -v q
dotnet build src/BelvaTra/BelvaTra.csproj -nologo -v q
export MONO_IOMAP=all BELVATRA_BROADCAST=127.255.255.255
xvfb-run -a dotnet test tests/BelvaTra.Tests/BelvaTra.Tests.csproj -nologo
