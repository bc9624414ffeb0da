# Builds, tests and starts the program under Mono. The stand-ins in stubs/ take the place of
# Windows' dwmapi.dll and of the user's browser (xdg-open).
XVFB = xvfb-run -a -s "-screen 0 1400x900x24"
STUBS = PATH="$(CURDIR)/stubs:$$PATH" LD_LIBRARY_PATH="$(CURDIR)/stubs"
EXE = src/UzaqDebaqHazir/bin/Debug/net48/UzaqDebaqHazir.exe
TESTS = tests/UzaqDebaqHazir.Tests/bin/Debug/net48/UzaqDebaqHazir.Tests.dll
RUNNER = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

stubs/libdwmapi.dll.so: stubs/dwmapi.c
	gcc -shared -fPIC -o $@ $<

# Building the tests builds the program too.
test: stubs/libdwmapi.dll.so
	dotnet build tests/UzaqDebaqHazir.Tests
	$(STUBS) $(XVFB) mono $(RUNNER) $(TESTS)

# Uses the display in DISPLAY, or a virtual one where there is none.
run: stubs/libdwmapi.dll.so
	dotnet build src/UzaqDebaqHazir
	$(STUBS) $(if $(DISPLAY),,$(XVFB)) mono $(EXE) $(ARGS)
