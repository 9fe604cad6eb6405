# `make` builds both programs, the tests and the Windows stand-in; `make test` also runs the tests.
XUNIT = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

build:
	gcc -shared -fPIC -O2 -o stubs/libuser32.so stubs/user32.c -lX11 -lXi -lpthread
	dotnet build Tests/Tests.csproj

test: build
	xvfb-run -a env LD_PRELOAD=$(CURDIR)/stubs/libuser32.so LD_LIBRARY_PATH=$(CURDIR)/stubs \
		mono $(XUNIT) Tests/bin/Debug/net48/Tests.dll -noappdomain -parallel none

.PHONY: build test
