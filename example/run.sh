#!/usr/bin/env bash
# Builds, starts the payment gateway stand-in on 127.0.0.1:18080, runs the example against it
# with the given arguments (platform, payment code, amount in yuan, [activation code]), stops the stand-in.
set -eu
cd "$(dirname "$0")/.."
dotnet build BelleRa.sln -v quiet -nologo -clp:ErrorsOnly
mono stubs/PaymentGatewayStandIn/bin/Debug/net48/PaymentGatewayStandIn.exe 18080 &
standin=$!
trap 'kill $standin' EXIT
for _ in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/18080) 2>/dev/null && break
  sleep 0.2
done
mono example/bin/Debug/net48/BelleRa.Example.exe "$@"
